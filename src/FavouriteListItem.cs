/*
 * Shows one favourite league or team as a row with an icon, a title and a toggle, and turns toggle
 * changes into add or remove requests to FavouritesManager. UpdateUI must run first, because
 * ToggleFavourite uses the stored favourite's id and type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class FavouriteListItem : MonoBehaviour
{	
	public Image Icon;
	public Text Title;
	public ClickToggle FavToggle;

	private Favourite fav;

	public void UpdateUI(Favourite favourite)
	{
		fav = favourite;

		// Only the league and team types fill the row; any other type leaves the title and icon as
		// they were.
		switch(favourite.ItemType)
		{
			case Favourite.TYPE_LEAGUE:
			{
				Title.text = TeamUtils.GetLeagueName(fav.ItemId);
				Icon.overrideSprite = TeamUtils.GetLeagueLogo(fav.ItemId);
			}break;
			
			case Favourite.TYPE_TEAM:
			{
				Title.text = TeamUtils.GetTeamAbbreviation(fav.ItemId);
				Icon.overrideSprite = TeamUtils.GetTeamLogo(fav.ItemId);
			}break;
		}

		SetAsEnabled();
	}

	public void ToggleFavourite()
	{
		// isOn already holds the new state here, and a failed call sets it back so the toggle
		// keeps matching the stored favourites.
		if(FavToggle.isOn)
		{
			GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
			FavouritesManager.Instance.AddFavourite(fav.ItemId, fav.ItemType, 
				(Favourite favourite) =>    //onSuccess()
				{
					GlobalEventManager.Broadcast(GlobalEvent.PLAYER_FAVS_UPDATED);	
				},
				() =>    //onError() 
				{ 
					FavToggle.isOn = false; 
				});

		} else
		{
			FavouritesManager.Instance.RemoveFavourite(fav.ItemId, fav.ItemType, 
				() =>    //onSuccess()
				{
					GlobalEventManager.Broadcast(GlobalEvent.PLAYER_FAVS_UPDATED);	
				}, 
				() =>   //onError()
				{ 
					FavToggle.isOn = true; 
				});
		}
	}

	public void SetAsEnabled()
	{
		FavToggle.isOn = true;
	}
}
