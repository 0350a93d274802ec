/*
 * Shows one collection entry. Awake binds the panel, backgrounds, sprite and labels by child name
 * wherever the inspector left them empty. SetupScript then fills them from a usable object entity.
 * The gamer's collected count, compared with the total across all stages, picks between an opened
 * look (name, description, sprite) and a locked look with placeholder locale strings. A null
 * entity hides the item instead. SetupScript uses every widget without null checks, so each must
 * be set in the inspector or found by Awake.
 */
using UnityEngine;
using static GameEntities;

/// <summary>
/// Класс итема в коллекции. Вызывается из MainCollectionsWindow
/// </summary>
public class GUICollectionItem : CachedBehaviour
{
	public static string PATH_TO_PREFAB = "Prefabs/Windows/MainCollectionsWindow/GUICollectionItem";

	public UIPanel panel;
	public UISprite backgroundLocked;
	public UISprite backgroundOpened;
	public UISprite itemSprite;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel countLabel;
	public UILabel countDoneLabel;

	UsableObjectEntity usableEntity;

	/// <summary>
	/// Each lookup runs only when the field is still null, so a reference assigned in the inspector
	/// takes precedence over the child of that name.
	/// </summary>
	void Awake()
	{
		if (panel == null)
		{
			panel = GetComponent<UIPanel>();
		}

		if (backgroundLocked == null)
		{
			backgroundLocked = this.FindChildComponent<UISprite>("backgroundLocked");
		}

		if(backgroundOpened == null)
		{
			backgroundOpened = this.FindChildComponent<UISprite>("backgroundOpened");
		}

		if (itemSprite == null)
		{
			itemSprite = this.FindChildComponent<UISprite>("itemSprite");
		}

		if (descriptionLabel == null)
		{
			descriptionLabel = this.FindChildComponent<UILabel>("descriptionLabel");
		}

		if(nameLabel == null)
		{
			nameLabel = this.FindChildComponent<UILabel>("nameLabel");
		}
		
		if (countLabel == null)
		{
			countLabel = this.FindChildComponent<UILabel>("countLabel");
		}

		if (countDoneLabel == null)
		{
			countDoneLabel = this.FindChildComponent<UILabel>("countDoneLabel");
		}
	}

	public void SetupScript(UsableObjectEntity usableEntity)
	{
		if(usableEntity != null)
		{
			this.gameObject.SetActive(true);
			this.usableEntity = usableEntity;

			if(this.usableEntity != null)
			{
				// count is what the gamer has collected of this object and countAll the total
				// placed over all stages; for example 2 and 5 give the text "2/5".
				int count = GamerController.gamer.GamerStages.GetTotalToysCount(usableEntity);
				int countAll = GameDictionaries.GetTotalToyCountInAllStages(usableEntity);

				string countStr = string.Format("{0}/{1}",count,countAll);

				// Both labels get the same text; the branch below shows exactly one of them,
				// countDoneLabel once something is found and countLabel otherwise.
				countLabel.text = countDoneLabel.text = countStr;

				// A single collected copy is enough to reveal the real name, description and
				// sprite; at zero the item stays locked with generic texts.
				if(count > 0)
				{
					nameLabel.text = usableEntity.GetName();
					descriptionLabel.text = usableEntity.GetDescription();

					backgroundOpened.gameObject.SetActive(true);
					backgroundLocked.gameObject.SetActive(false);
					itemSprite.gameObject.SetActive(true);
					itemSprite.spriteName = usableEntity.SpriteName;
					countDoneLabel.gameObject.SetActive(true);
					countLabel.gameObject.SetActive(false);
				}	
				else
				{
					nameLabel.text = LocaleResources.GetStringByName("main_collections_window_item_not_found_title_string");
					descriptionLabel.text = LocaleResources.GetStringByName("main_collections_window_item_not_found_description_string");
					
					backgroundOpened.gameObject.SetActive(false);
					backgroundLocked.gameObject.SetActive(true);
					itemSprite.gameObject.SetActive(false);
					countDoneLabel.gameObject.SetActive(false);
					countLabel.gameObject.SetActive(true);
				}
				
			}
			else
			{
				nameLabel.text  = "USABLE IS NULL";
				descriptionLabel.text =  "USABLE IS NULL";
			}
		}
		else
		{
			// A null entity hides the object and clears the stored reference, so an item can be
			// emptied by passing null.
			this.gameObject.SetActive(false);
			this.usableEntity = null;
		}
	}
}
