/*
 * A rubber tile that turns a landing from above into a bounce. The mouse's state on arrival picks
 * both its next state and an animation. The brick's rotation enum index is appended to the
 * animation name, so each rotation plays its own clip. Other touch types go to base handling.
 */
using UnityEngine;

public class S_RubberBrickTile : S_BrickTile
{
  [SerializeField]
  private Animation p_animation;

  public override S_Mouse.MouseState OnMouseTouch(S_ArrayElement.MouseTouch touchType, 
                                                  S_Mouse mouseScript)
  {
    // The current state is only a starting value; every branch that reaches the return overwrites
    // it.
    S_Mouse.MouseState desiredState = mouseScript.GetCurrentState();

    switch (touchType)
    {
      case S_ArrayElement.MouseTouch.TOUCH_UP:
        string animationName = "";
        string realRotationIndexString = p_Brick.GetRealRotationEnumIndex().ToString();
        S_Mouse.MouseState mouseState = mouseScript.GetCurrentState();

        // Landing from a jump plays the mini bounce. JUMP_DOWN becomes BOUNCE_MINI and JUMP_UP
        // becomes BOUNCE_UP.
        if (mouseState == S_Mouse.MouseState.JUMP_UP || mouseState == S_Mouse.MouseState.JUMP_DOWN)
        {
          animationName = "A_RubberBrickBounceMini";
          if (mouseState == S_Mouse.MouseState.JUMP_DOWN)
          {
            desiredState = S_Mouse.MouseState.BOUNCE_MINI;
          }
          else
          {
            desiredState = S_Mouse.MouseState.BOUNCE_UP;
          }
          AudioController.Play("BrickBounce");
        }
        else if (mouseState == S_Mouse.MouseState.FALLING)
        {
          // A fall longer than mouseKillHeight gets the full bounce. A fall at or below it gets
          // the mini bounce.
          if (mouseScript.GetFallCount() > S_GlobalVariables.instance().mouseKillHeight)
          {
            animationName = "A_RubberBrickBounce";
            desiredState = S_Mouse.MouseState.BOUNCE;
          }
          else
          {
            animationName = "A_RubberBrickBounceMini";
            desiredState = S_Mouse.MouseState.BOUNCE_MINI;
          }
          AudioController.Play("BrickBounce");
        }
        else
        {
          // Any other state on top returns EMPTY, with no animation or sound.
          return S_Mouse.MouseState.EMPTY;
        }

        // For example, rotation index 2 after a jump plays "A_RubberBrickBounceMini2".
        animationName += realRotationIndexString;
        p_animation.Play(animationName);
        return desiredState;
    }

    return base.OnMouseTouch(touchType, mouseScript);
  }

  public Animation GetAnimation()
  {
    return p_animation;
  }
}
