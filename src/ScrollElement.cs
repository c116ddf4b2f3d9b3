using UnityEngine;

/// <summary>
/// Registers its RectTransform as a page of the parent ScrollViewController while enabled and
/// unregisters when disabled, so page order follows enable order.
/// </summary>
public class ScrollElement : MonoBehaviour {

	[Header("Define Sort Order ID")]
	/// <summary>
	/// Use this id to set the desired priority at which the Scroll Element will be displayed
	/// </summary>
	public int elementSortOrder = 0;

	[Header("======================================================================")]
	[Header("Page Indicator References")]
	[Header("Note : Leave these to null if you don't want to show indicators")]
	[Space]
	public GameObject pagePointer;
	public GameObject pagePointerIndicator;
	public GameObject pointerFill;
	private ScrollViewController scrollViewController;

	void OnEnable()
	{
		AddCurrentElement ();
	}

	void OnDisable()
	{
		RemoveCurrentElement ();
	}

	/// <summary>
	/// This function will be called from OnEnable to add current Element to Scrollview
	/// </summary>
	void AddCurrentElement()
	{
		// Assumes a ScrollViewController is in the parents; without one, the enabled assignment
		// below throws.
		if (scrollViewController == null) {
			//Get the scrollView Parent i.e. This is an helper function and have a dependency on elements to be parented under scrollvieController's content transform
			scrollViewController = transform.GetComponentInParent<ScrollViewController>();
		}
		//normally the script should be disabled.
		//However in case where the new element added to the UI then it will log errors on every scrollviewController Update as elements will (some of them) will be diabled
		scrollViewController.enabled = false; 

		//Add ScrollElement to Scrollview
		//Add this RectTransform in list for scrolling, so that view can automatically move to that page.
		//Correct view event if page width recalculated on orientation change.
		scrollViewController.pages.Add (GetComponent<RectTransform> ());

		//Page indicator 
		//Don't remove below if check. Call with null value can break the app.
		if (pagePointerIndicator != null && pagePointer != null) {
			// Indicators are added in enable order, and the pointer goes to last sibling so its
			// position matches the page index.
			scrollViewController.pointerInidicators.Add(pagePointerIndicator);
			//Set Last sibling as the order as order is maintained based on add time into view
			//Can add an external call to set element order
			pagePointer.transform.SetAsLastSibling();
			pagePointer.SetActive (true);
			// Starts inactive; the controller is expected to switch on the indicator for the
			// current page.
			pagePointerIndicator.SetActive (false);
		}

		scrollViewController.enabled = true; 
	}

	/// <summary>
	/// This helper functions removes elements from scrollview for which this script is present
	/// call in ondisbles to remove elements from the view
	/// </summary>
	void RemoveCurrentElement()
	{
		// Disable can run before any enable on the same object, so the lookup is repeated here.
		if (scrollViewController == null) {
			//Get the scrollView Parent i.e. This is an helper function and have a dependency on elements to be parented under scrollvieController's content transform
			scrollViewController = transform.GetComponentInParent<ScrollViewController>();
		}
		//normally the script should be disabled.
		//However in case where the new element added to the UI then it will log errors on every scrollviewController Update as elements will (some of them) will be diabled
		scrollViewController.enabled = false; 

		//Remove this RectTransform from the list for scrolling
		scrollViewController.pages.Remove (GetComponent<RectTransform> ());

		//Page indicator 
		//Don't remove below if check. Call with null value can break the app.
		if (pagePointerIndicator != null && pagePointer != null) {
			// Removal uses reference equality, so it only succeeds for the same object added in
			// AddCurrentElement.
			scrollViewController.pointerInidicators.Remove(pagePointerIndicator);
			pagePointer.SetActive (false);
			pagePointerIndicator.SetActive (false);
		}

		scrollViewController.enabled = true; 
	}

	/// <summary>
	/// Function can be used for check on which element is being currently shown on outside the UI
	/// This is generally not required and can be ignored
	/// </summary>
	/// <param name="elementID">Element I.</param>
	public void PreInitialize(int elementID)
	{
		Debug.Log ("Before Element View : " + elementID);
	}


	/// <summary>
	/// Function can be used for check on which element is being currently shown on outside the UI
	/// This is generally not required and can be ignored
	/// </summary>
	/// <param name="elementID">Element I.</param>
	public void Initialize(int elementID)
	{
		Debug.Log ("Element In view : " + elementID);
	}

	/// <summary>
	/// Function can be used for check on which element is being currently shown on outside the UI
	/// This is generally not required and can be ignored
	/// </summary>
	/// <param name="elementID">Element I.</param>
	public void PostInitialize(int elementID)
	{
		Debug.Log ("After In view : " + elementID);
	}

}
