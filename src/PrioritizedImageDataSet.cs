/*
 * An image data set that publishes its newest instance through a static field and maps a file list
 * to content loading.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrioritizedImageDataSet : ImageDataSet
{
	public static PrioritizedImageDataSet pImageDataSet;

	Dictionary<string, string> imageDictionary = new Dictionary<string, string>();

	List<Dictionary<string, string>> imageDictionarySplit;

	public PrioritizedImageDataSet() : base(0)
	{
		pImageDataSet = this;
		imageDictionary = new Dictionary<string, string>();
	}

	/// <summary>
	/// A null or empty list is replaced by one built by PSGameUtil for "priorityImageDataSet".
	/// </summary>
	public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller)
	{
		if (fileNames == null || fileNames.Count <= 0)
		{
			fileNames = PSGameUtil.BuildFileListPerScript(20, "priorityImageDataSet");
		}

		PSGameUtil.MapComponentToContent(this, fileNames, type, controller, "none");
	}
}
