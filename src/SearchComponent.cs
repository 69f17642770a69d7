/*
 * A slide-in team search opened by SHOW_SEARCH_POPUP. The team list is loaded once in Awake and
 * searched on each call to Search. Matches are shown as pooled SearchItem rows, at most five, that
 * close the popup when used. Every reset despawns the current rows back to the pool and clears the
 * list before new rows are spawned, and hiding also empties the field.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class SearchComponent : BasePopup
{
    public Transform SearchContainer;
    public InputField SearchField;
    public GameObject Separator;
    public RectTransform Container;

    /// <summary>
    /// Rows currently spawned into SearchContainer. They are tracked so ClearSearchItems can return
    /// each one to the pool.
    /// </summary>
    private List<SearchItem> searchItemsList;
    private List<Team> teams;

    private void Awake ()
    {
        searchItemsList = new List<SearchItem> ();
        teams = TeamUtils.GetTeams ();
        Hide ();
        GlobalEventManager.AddListener (GlobalEvent.SHOW_SEARCH_POPUP, ShowAnimated);
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener (GlobalEvent.SHOW_SEARCH_POPUP, ShowAnimated);
    }

    protected override void ShowAnimated ()
    {
        base.ShowAnimated ();
        // Slides the container in from the right, then focuses the input field so typing can start
        // at once.
        TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation (this.Container, new Vector2 (0.02f, 1), new Vector2 (0.98f, 1), 0.5f));
        SearchField.Select ();
        SearchField.ActivateInputField ();
    }

    public void Search ()
    {
        // Matching ignores case and surrounding spaces. Whitespace-only input clears the results.
        string searchText = SearchField.text.Trim ().ToLower ();

        if (searchText.Equals (string.Empty))
        {
            ResetSearchContainer ();
        }
        else
        {
            List<Team> searchedTeams = teams.FindAll (
               delegate (Team x)
               {
                   // A team matches when its name or abbreviation starts with the text, or when
                   // any later word does. For example, "mad" matches a name containing " madrid"
                   // via the space-prefixed check.
                   return x.Name.ToLower ().StartsWith (searchText) || x.Abbreviation.ToLower ().StartsWith (searchText) || x.Name.ToLower ().Contains (" " + searchText) || x.Abbreviation.ToLower ().Contains (" " + searchText);
               }
            );
            ResetSearchContainer ();

            if (searchedTeams.Count != 0)
            {
                // Only the first five matches in team list order are shown.
                for (int i = 0; i < System.Math.Min (5, searchedTeams.Count); i++)
                {
                    InstantiateSearchItem (searchedTeams [i]);
                }

                SearchContainer.gameObject.SetActive (true);
                Separator.SetActive (true);
            }
        }
    }

    void InstantiateSearchItem (Team team)
    {
        SearchItem searchItem = PoolingSystem.Instance.SpawnSearchItem ();
        this.searchItemsList.Add (searchItem);
        // Close is handed to the row, so choosing a result dismisses the search.
        searchItem.UpdateUI (team, Close);
        searchItem.transform.SetParent (SearchContainer, false);
    }

    private void ResetSearchContainer ()
    {
        ClearSearchItems ();
        SearchContainer.gameObject.SetActive (false);
        Separator.SetActive (false);
    }

    private void ClearSearchItems ()
    {
        foreach (SearchItem searchItem in searchItemsList)
        {
            PoolingSystem.Instance.DespawnSearchItem (searchItem);
        }

        searchItemsList.Clear ();
    }

    public override void HideAnimated ()
    {
        base.HideAnimated ();
        // Moves the container's anchors to 1 to 2 horizontally, off the right edge, mirroring the
        // slide in.
        TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation (this.Container, new Vector2 (1, 1), new Vector2 (2, 1), 0.5f));
        HideResults ();
    }

    void HideResults ()
    {
        ResetSearchContainer ();
        SearchField.text = string.Empty;
    }

    protected override void Hide ()
    {
        ResetSearchContainer ();
        SearchField.text = string.Empty;
        base.Hide ();
    }

    protected override GlobalEvent GetToggleSound ()
    {
        return GlobalEvent.PLAY_TOGGLE_POPUP_SLIDE_SOUND;
    }

}
