/// <summary>
/// Reports clicks on its UI item as OnItemClick events that carry the item itself, so a listener
/// can read the index stored by Setup.
/// </summary>
public class DynamicRewardPopUpItem : UnityEngine.MonoBehaviour
{
	public tk2dUIItem uiItem;

    int dynamicRewardIndex;

	public int DynamicRewardIndex
	{
		get
		{
			return dynamicRewardIndex;
		}
	}
	
	public event System.Action<DynamicRewardPopUpItem> OnItemClick;
	
	void Start()
	{
		uiItem.OnClick += UiItemClickHandler;
	}
	
	void UiItemClickHandler()
	{
		if (OnItemClick != null)
		{
			OnItemClick(this);
		}
	}
	
	public void Setup(int dynamicRewardIndex)
	{
		this.dynamicRewardIndex = dynamicRewardIndex;
	}
}
