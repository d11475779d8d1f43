using UnityEngine;

public static class S_Helper
{
	#region LAYERS
	/** puts the transform and all its children (active or not) on the layer, so the right camera draws them and raycasts find them */
	public static void MoveToLayerRecursively(Transform root, int layer)
	{
		if (root == null)
		{
			return;
		}

		// NameToLayer gives -1 for a layer that does not exist
		if (layer < 0 || layer > 31)
		{
			Debug.LogError("MoveToLayerRecursively: there is no layer " + layer + " (" + root.name + ")");
			return;
		}

		root.gameObject.layer = layer;

		// foreach over a Transform yields only its direct children, inactive ones too; the
		// recursion reaches the deeper ones.
		foreach (Transform child in root)
		{
			MoveToLayerRecursively(child, layer);
		}
	}
	#endregion
}
