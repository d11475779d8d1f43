/*
 * Shows the end-of-level summary: Awake parks the panel at y = 100 and primes the stats label,
 * SetLevelSummary stores the results and grades them, and BringIn slides the panel in beside the
 * cheese, handing StartStatsCoroutine to GoToPosition. The stats coroutine counts the mice and
 * then the anima shards up on the label, writes the localized grade and slides the frames aside.
 * The count-up reads the stored results, so SetLevelSummary belongs before it starts.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class S_SummaryScreen : S_TutorialProjector
{
	/// <summary>
	/// Enum order matters: the integer value picks the locals key, so GOOD gives "levelMark0" and
	/// PERFECT gives "levelMark2".
	/// </summary>
	public enum LevelMark
	{
		GOOD,
		GREAT,
		PERFECT
	}

	public S_SummaryScreen.LevelMark levelMark;

	public TextMesh p_statsLabel;

	public TextMesh p_levelMarkLabel;

	private int animaShardsCollected;

	private int animaShardsInLevel;

	private int miceMade;

	private Vector3 startPosition;

	public bool noAnima;

	protected override void Awake()
	{
		this.StartFloating();
		base.StartPropellerAnim();
		// Read once here; both the label's denominator and the PERFECT test use this total.
		this.animaShardsInLevel = S_Brick_Manager.instance().GetNumberOfAnimaAtStart();
		this.thisTransform.position = new Vector3(0f, 100f, 0f);
		if (!this.noAnima)
		{
			this.p_statsLabel.text = "0/3\n0/" + this.animaShardsInLevel.ToString();
		}
		else
		{
			this.p_statsLabel.text = "0/3";
		}
	}

	public void BringIn()
	{
		Vector3 worldPosition = S_Cheese.instance().GetWorldPosition();
		Vector3 cheeseViewportPoint = S_Brick_Manager.instance().GetBrickCamera().WorldToViewportPoint(worldPosition);
		Vector3 targetViewportPoint = cheeseViewportPoint;
		// Cheese in the right half puts the panel at viewport x 0.3, entering from 10 units to its
		// left; otherwise the panel sits at 0.7 and enters from 10 units to its right.
		float bringInSide = 1f;
		if (cheeseViewportPoint.x > 0.5f)
		{
			targetViewportPoint.x = 0.3f;
			bringInSide = -1f;
		}
		else
		{
			targetViewportPoint.x = 0.7f;
			bringInSide = 1f;
		}
		Vector3 position = S_Brick_Manager.instance().GetBrickCamera().ViewportToWorldPoint(targetViewportPoint);
		position.y = 0f;
		position.z = 10f;
		this.startPosition = position;
		this.startPosition.x += bringInSide * 10f;
		this.thisTransform.position = this.startPosition;
		this.GoToPosition(position, bringInSide * 20f, 2f, EaseType.EaseInOutBack, this.StartStatsCoroutine, false);
	}

	public void SetLevelSummary(int _animaShardsCollected, int _miceMade)
	{
		this.animaShardsCollected = _animaShardsCollected;
		this.miceMade = _miceMade;
		this.SetLevelMark();
	}

	public void SetLevelMark()
	{
		// PERFECT needs all three mice and every shard in the level; three mice alone give GREAT,
		// and anything less gives GOOD.
		if (this.animaShardsCollected == this.animaShardsInLevel && this.miceMade == 3)
		{
			this.levelMark = S_SummaryScreen.LevelMark.PERFECT;
		}
		else if (this.miceMade == 3)
		{
			this.levelMark = S_SummaryScreen.LevelMark.GREAT;
		}
		else
		{
			this.levelMark = S_SummaryScreen.LevelMark.GOOD;
		}
	}

	protected override void ResetLocalRotation(float delayDuration, float yRotation, bool undo = false)
	{
		HOTween.To(this.thisTransform, 0.5f, new TweenParms().Delay(delayDuration).Prop("localRotation", Quaternion.Euler(0f, yRotation, 0f)).Id("moveRotation"));
	}

	private void StartStatsCoroutine()
	{
		base.StartCoroutine(this.StatsCoroutine());
	}

	private IEnumerator StatsCoroutine()
	{
		int animaOnLabel = 0;
		int miceOnLabel = 0;
		if (!this.noAnima)
		{
			// Spreads the shard count-up over about one second, so 4 shards wait 0.25 s each; Max
			// keeps a zero count from dividing by zero.
			float animaWaitTime = 1f / (float)Mathf.Max(this.animaShardsCollected, 1);
			while (miceOnLabel != this.miceMade)
			{
				yield return base.StartCoroutine(this.WaitForTime(0.3f));
				miceOnLabel++;
				this.p_statsLabel.text = miceOnLabel.ToString() + "/3\n" + animaOnLabel + "/" + this.animaShardsInLevel.ToString();
			}
			// With no shards, a one-second pause keeps the same rhythm before the grade appears.
			if (this.animaShardsCollected == 0)
			{
				yield return base.StartCoroutine(this.WaitForTime(1f));
			}
			else
			{
				while (animaOnLabel != this.animaShardsCollected)
				{
					yield return base.StartCoroutine(this.WaitForTime(animaWaitTime));
					animaOnLabel++;
					this.p_statsLabel.text = miceOnLabel.ToString() + "/3\n" + animaOnLabel + "/" + this.animaShardsInLevel.ToString();
				}
			}
			this.p_statsLabel.text = miceOnLabel.ToString() + "/3\n" + animaOnLabel + "/" + this.animaShardsInLevel.ToString();
		}
		else
		{
			while (miceOnLabel != this.miceMade)
			{
				yield return base.StartCoroutine(this.WaitForTime(0.3f));
				miceOnLabel++;
				this.p_statsLabel.text = miceOnLabel.ToString() + "/3";
			}
			yield return base.StartCoroutine(this.WaitForTime(1.25f));
		}
		S_Locals localsScript = S_Locals.instance;
		// The grade text and its size factor come from the same key, and the factor multiplies the
		// label's current characterSize.
		this.p_levelMarkLabel.text = localsScript.GetCurrentLanguageString("levelMark" + ((int)this.levelMark).ToString()) + "!";
		this.p_levelMarkLabel.characterSize *= localsScript.GetFontModificator("levelMark" + ((int)this.levelMark).ToString());
		yield return base.StartCoroutine(this.WaitForTime(0.5f));
		yield return base.StartCoroutine(this.ShowLevelMark());
		yield break;
	}

	private IEnumerator ShowLevelMark()
	{
		// Relative tween: moves framesParent 4 units left of wherever it is, and the coroutine
		// waits until the tween completes.
		yield return base.StartCoroutine(HOTween.To(this.framesParent, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-4f, 0f, 0f), true).Ease(EaseType.EaseInOutSine)).WaitForCompletion());
		yield break;
	}

	private void DestroyObject()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
