/*
 * Binds one news row from NewsList.newsDataList[count] and sets its tag images. A row with detail
 * content shows a short description beside a detail button; otherwise it shows a long description
 * alone. The detail button opens the news image if one is named, and the detail text otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsUnit : InfiniteScrollBaseItem 
{
	[SerializeField]
	private Text titleText = null;
	[SerializeField]
	private Text descriptionTextS = null;
	[SerializeField]
	private Text descriptionTextL = null;
	[SerializeField]
	private GameObject button = null;
	[SerializeField]
	private ImageSwitcher[] tagImages;
	private string imageName;
	private string detailMessage;

	public void OnDetailButton()
	{
		if (!string.IsNullOrEmpty(this.imageName))
		{
			string[] urls = new string[1];
			urls [0] = URLs.GetNewsTextureURL(imageName);

			PickupDialog.ShowImages(urls,null,"お知らせ");
		}
		else if (!string.IsNullOrEmpty(this.detailMessage))
		{
			LongTextDialog.Show("お知らせ",this.detailMessage);
		}
	}

	public override void UpdateItem( InfiniteScroll parent , int count )
	{
		index = count;

		// The pending count is raised here and lowered at the end around synchronous work only, so
		// it is back where it started when UpdateItem returns.
		IncWaitInitializeCount();

		NewsList.News news = NewsList.newsDataList[count];

		this.imageName = news.imageName;
		this.detailMessage = news.detailMessage;

		titleText.text = news.title;
		descriptionTextS.text = news.description;

		bool hasDetailDate = !string.IsNullOrEmpty(this.imageName) || !string.IsNullOrEmpty(this.detailMessage);
		button.SetActive (hasDetailDate);
		descriptionTextL.gameObject.SetActive(!hasDetailDate);
		descriptionTextS.gameObject.SetActive(hasDetailDate);
		if (hasDetailDate)
		{
			descriptionTextS.text = news.description;
		}
		else
		{
			descriptionTextL.text = news.description;
		}

		int tagCount = 0;
		if (news.tags != null)
		{
			tagCount = news.tags.Length;
		}

		// Tag slots show image tag+2 and free slots show 0, and image 1 marks news still before
		// newLimit in the first free slot. Example: tags {0,3} in four slots give 2,5,0,0, or
		// 2,5,1,0 while the news is new.
		for (int i = 0;i < this.tagImages.Length;++ i)
		{
			if (i < tagCount)
			{
				this.tagImages [i].ChangeImage (news.tags[i] + 2);
			}
			else
			{
				this.tagImages[i].ChangeImage(0);
			}
		}
		if (APIBase.GetEpochMills() < news.newLimit && tagCount < this.tagImages.Length)
		{
			this.tagImages[tagCount].ChangeImage ( 1 );
		}

		DecWaitInitializeCount();
	}
}
