/*
 * Shows a match's starting line-up on a pitch and its substitutes in a list, for either the home
 * or the away team. Awake builds a pool of 11 player items and 12 substitute items once. OnShow
 * reads the match from MatchInfoPage and renders HOME; the circular team selector then calls
 * ScrollLeft or ScrollRight, which fade out, slide the two pitch graphics and call RenderFormation
 * for the chosen side. RenderFormation runs FixFormation, which snaps each starter onto a 5x5 grid
 * and rewrites the match's own entries, and then UpdateFormation copies them into the pooled
 * items. A match-update event re-renders the selected side, and the arrow methods keep a toggle in
 * step with the scroll position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class FormationPage : MonoBehaviour
{
    /// <summary>
    /// Base duration in seconds; the fades use twice this (0.3 s) and the scroll-to animation three
    /// times it (0.45 s).
    /// </summary>
    protected const float ANIMATION_TIME = 0.15f;

    public ScrollRect ScrollView;
    public GameObject NoDataAvailable;

    public Text FormationType;
    public GameObject FirstPlayingField;
    public GameObject SecondPlayingField;

    public FormationItem FormationItem;
    public GameObject SubstitutesList;
    public SubstitutionalItem SubstitutionalPrefab;

    public CircularView CircularViewComponent;

    public ClickToggle Arrow;

    // Animations
    public CanvasGroup formationGroup;
    public CanvasGroup SubstitutesListCanvGroup;

    public DualTransitionButton LeftButton;
    public DualTransitionButton RightButton;

    /// <summary>
    /// Set in OnShow; both RenderFormation and LoadFormation read it, so OnShow has to run before
    /// either of them.
    /// </summary>
    private Match match;

    /// <summary>
    /// The 11 pooled pitch items created in Awake; UpdateFormation fills them by index.
    /// </summary>
    private List<FormationItem> formationItems;

    /// <summary>
    /// True while ShowSubstitutes' scroll tween runs, so Scroll does not flip the arrow on the
    /// positions the tween passes through; ResetAutoScroll clears it.
    /// </summary>
    private bool autoScroll;

    /// <summary>
    /// Line-up label such as "4-4-2", written by FixFormation and shown by RenderFormation only
    /// when FixFormation returns true.
    /// </summary>
    private string formationStr;
    /// <summary>
    /// "HOME" or "AWAY"; remembered so that LoadFormation can redraw the same side after a match
    /// update.
    /// </summary>
    private string selectedTeam;

    private void Awake()
    {
        autoScroll = false;

        // FormationUtils is used below only through static calls (GetPositionByLabel,
        // GetPlayerPosition), yet it is still added to this object here.
        gameObject.AddComponent<FormationUtils>();

        // Paired with the RemoveListener call in OnDestroy, so a destroyed page gets no further
        // match updates.
        GlobalEventManager.AddListener<string>(GlobalEvent.UPDATED_MATCH,LoadFormation);

        // Twelve substitute slots are the most UpdateFormation can show; any substitute beyond
        // that is only logged.
        for (int i = 0; i < 12; i++)
        {
            SubstitutionalItem obj = Instantiate(SubstitutionalPrefab);
            obj.transform.SetParent(SubstitutesList.transform, false);
            obj.UpdateUI(null);
        }

        formationItems = new List<FormationItem>();

        // Eleven pitch items, one per starter; FixFormation can leave more than 11 on the grid,
        // and UpdateFormation only logs the starters it has no item for.
        for (int i = 0; i < 11; i++)
        {
            FormationItem obj = Instantiate(FormationItem);
            obj.transform.SetParent(formationGroup.transform, false);

            formationItems.Add(obj);
        }
    }

    private void OnDestroy()
    {
        GlobalEventManager.RemoveListener<string>(GlobalEvent.UPDATED_MATCH, LoadFormation);
    }

    public void OnShow()
    {
        // The first step is an early exit: if either side has no entries, the page shows the
        // no-data view and does not build the team selector at all.
        match = MatchInfoPage.MatchInfo;

        if(match.HomeFormation.Count == 0 || match.AwayFormation.Count == 0)
        {
            NoDataAvailable.SetActive(true);

            CircularViewComponent.gameObject.SetActive(false);
            ScrollView.gameObject.SetActive(false);

            return;
        }
        
        List<CircularViewItem> items = new List<CircularViewItem>();

        items.Add(new CircularViewItem(match.HomeName,"HOME"));
        items.Add(new CircularViewItem(match.AwayName,"AWAY"));

        // The selector gets ScrollLeft and ScrollRight as its callbacks, so picking a side runs
        // the slide animation before that side is rendered.
        CircularViewComponent.Initiate(items,ScrollLeft,ScrollRight);

        RenderFormation("HOME");

        // In a Unity ScrollRect, a normalized vertical position of 1 is the top, so the view opens
        // scrolled fully up.
        ScrollView.verticalNormalizedPosition = 1;
    }

    private void RenderFormation(string teamType)
    {
        // Stored before any early work so a later match update redraws this side.
        selectedTeam = teamType;

        // All pooled items are hidden and cleared first, so a team with fewer players does not
        // leave the previous team's items on screen.
        for (int i = 0; i < formationGroup.transform.childCount; i++)
        {
            formationGroup.transform.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < SubstitutesList.transform.childCount; i++)
        {
            SubstitutesList.transform.GetChild(i).GetComponent<SubstitutionalItem>().UpdateUI(null);
            SubstitutesList.transform.GetChild(i).gameObject.SetActive(false);
        }

        bool hasData = false;

        // Any value other than "HOME" or "AWAY" leaves hasData false and the page shows the
        // no-data view.
        switch (teamType)
        {
            case "HOME":

                // FixFormation returns false only when three or more starters have grid
                // coordinates outside 1..5; in that case the formation is not drawn.
                hasData = FixFormation(match.HomeFormation);

                if (hasData)
                {
                    UpdateFormation(match.HomeFormation);

                    FormationType.text = formationStr;
                }

                break;
            case "AWAY":

                hasData = FixFormation(match.AwayFormation);

                if (hasData)
                {
                    UpdateFormation(match.AwayFormation);

                    FormationType.text = formationStr;
                }
                break;
        }

        // The visibility of the whole panel follows hasData, which undoes the no-data state that
        // OnShow may have set earlier.
        if (hasData)
        {
            NoDataAvailable.SetActive(false);

            CircularViewComponent.gameObject.SetActive(true);
            ScrollView.gameObject.SetActive(true);

            formationGroup.gameObject.SetActive(true);
        }
        else
        {
            NoDataAvailable.SetActive(true);

            CircularViewComponent.gameObject.SetActive(false);
            ScrollView.gameObject.SetActive(false);

            formationGroup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Before it starts, the method places the current pitch at the centre (anchor x 0.5) and the
    /// second pitch off to the left (x -2), then fades both lists out. When the formation fade
    /// ends, the current pitch slides out to x 2 while the second slides in to the centre over 0.5
    /// s. After that the new team is rendered and faded back in. LeftButton stays disabled until
    /// the last fade's callback runs, so a second press cannot start an overlapping sequence.
    /// </summary>
    public void ScrollLeft(string teamType)
    {
        RectTransform firstTransform = FirstPlayingField.transform as RectTransform;
        firstTransform.anchorMax = new Vector2(0.5f, 1f);
        firstTransform.anchorMin = new Vector2(0.5f, 1f);

        RectTransform secondTransform = SecondPlayingField.transform as RectTransform;
        secondTransform.anchorMax = new Vector2(-2f, 1f);
        secondTransform.anchorMin = new Vector2(-2f, 1f);

        LeftButton.enabled = false;

        TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(
            SubstitutesListCanvGroup,
            0, ANIMATION_TIME * 2));

        TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(
                formationGroup,
                0,
                ANIMATION_TIME * 2,
                0,
                () =>
                {
                    TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(
                        FirstPlayingField.transform as RectTransform,
                        new Vector2(2f, 1f),
                        new Vector2(2f, 1f),
                        0.5f));

                    TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(
                        SecondPlayingField.transform as RectTransform,
                        new Vector2(0.5f, 1f),
                        new Vector2(0.5f, 1f),
                        0.5f,
                        0,
                        () =>
                        {
                            // Rendering happens only after the slide, while both groups are still
                            // at alpha 0, so the swap of player items is never visible.
                            RenderFormation(teamType);

                            TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(
                                formationGroup,
                                1, ANIMATION_TIME * 2));

                            TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(
                            SubstitutesListCanvGroup,
                            1, ANIMATION_TIME * 2, 0,
                            () => {
                                LeftButton.enabled = true;
                            }));
                        }));
                }));
    }

    /// <summary>
    /// This mirrors ScrollLeft with the directions reversed: the second pitch starts at x 2 on the
    /// right, and the current one slides out to x -2. RightButton is the control that stays
    /// disabled until the fade-in completes.
    /// </summary>
    public void ScrollRight(string teamType)
    {
        RectTransform firstTransform = FirstPlayingField.transform as RectTransform;
        firstTransform.anchorMax = new Vector2(0.5f, 1f);
        firstTransform.anchorMin = new Vector2(0.5f, 1f);

        RectTransform secondTransform = SecondPlayingField.transform as RectTransform;
        secondTransform.anchorMax = new Vector2(2f, 1f);
        secondTransform.anchorMin = new Vector2(2f, 1f);

        RightButton.enabled = false;

        TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(
           SubstitutesListCanvGroup,
           0, ANIMATION_TIME * 2));

        TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(
            formationGroup,
            0, 
            ANIMATION_TIME * 2, 0,
            () => {

            TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(
                FirstPlayingField.transform as RectTransform,
                new Vector2(-2f, 1f), 
                new Vector2(-2f, 1f),
                0.5f));

            TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(
                SecondPlayingField.transform as RectTransform,
                new Vector2(0.5f, 1f), 
                new Vector2(0.5f, 1f), 
                0.5f, 
                0,
                () =>
                {
                    RenderFormation(teamType);

                    TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(
                        formationGroup,
                        1, ANIMATION_TIME * 2));

                    TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(
                        SubstitutesListCanvGroup,
                        1, ANIMATION_TIME * 2, 0,
                        () => {
                            RightButton.enabled = true;
                        }));
                }));
            }));
    }

    /// <summary>
    /// Builds a 5x5 grid indexed [PosX-1, PosY-1]; row 0 holds the goalkeeper at column 2 and rows
    /// 1 to 4 hold the outfield lines. Starters with clashing cells are moved to free cells, and
    /// starters with out-of-range coordinates are placed by their position label or by fallbacks.
    /// Rows are then made symmetric about column 2, and the final row and column are written back
    /// into each entry. The method changes the passed list and its entries in place and sets
    /// formationStr. It returns false only for three or more out-of-range starters.
    /// </summary>
    private bool FixFormation(List<FormationEntry> formation)
    {
        FormationEntry[,] formationMatrix = new FormationEntry[5, 5]
                            {{null,null,null,null,null},
                             {null,null,null,null,null},
                             {null,null,null,null,null},
                             {null,null,null,null,null},
                             {null,null,null,null,null}};

        List<FormationEntry> invalidEntries = new List<FormationEntry>();

        List<FormationEntry> invalidPositions = new List<FormationEntry>();

        foreach (FormationEntry entry in formation)
        {
            // Substitutes never enter the grid; only starters are placed.
            if (!"SUB".Equals(entry.PlayerPosition))
            {
                int x = entry.PosX - 1;
                int y = entry.PosY - 1;

                // Coordinates are 1-based, so any value outside 1..5 sends the entry to the
                // out-of-range list. A later starter that hits a cell already taken goes to the
                // clash list instead, and the earlier starter keeps that cell.
                if (x < 0 || y < 0 || x > 4 || y > 4)
                {
                    invalidPositions.Add(entry);
                }
                else if (formationMatrix[x, y] != null)
                {
                    invalidEntries.Add(entry);
                }
                else
                {
                    formationMatrix[x, y] = entry;
                }
            }
        }

        // Three or more starters with bad coordinates make the method give up, and RenderFormation
        // then shows the no-data view.
        if (invalidPositions.Count >= 3)
        {
            Debug.Log("invalidPositions equal or more than 3");
            return false;
        }

        //Agrupa os indices das linhas duplicadas
        List<int> duplicateRows = new List<int>();
        // Each clashing starter goes to the first free cell in its own row. If the row is full, it
        // takes the first free cell in its column. If both are full it stays off the grid, but it
        // is still in the list and in invalidEntries.
        foreach (FormationEntry entry in invalidEntries)
        {
            if (!duplicateRows.Contains(entry.PosX - 1))
            {
                duplicateRows.Add(entry.PosX - 1);
            }

            bool placed = false;

            if (!placed)
            {
                int row = entry.PosX - 1;

                for (int i = 0; i < 5; i++)
                {
                    if (formationMatrix[row, i] == null)
                    {
                        formationMatrix[row, i] = entry;
                        placed = true;

                        Debug.Log("Placing based on row, player name: " + formationMatrix[row, i].PlayerName);

                        break;
                    }
                }
            }

            if(!placed)
            {
                int column = entry.PosY - 1;

                for (int i = 0; i < 5; i++)
                {
                    if (formationMatrix[i, column] == null)
                    {
                        formationMatrix[i, column] = entry;
                        placed = true;

                        Debug.Log("Placing based on column, player name: " + formationMatrix[i, column].PlayerName);
                        break;
                    }
                }
            }

            if (!placed)
            {
                Debug.Log("duplicate not placed, player name: " + entry.PlayerName);
            }
        }

        // Only row 1 gets this swap of columns 0 and 1 and of columns 3 and 4. Example: the
        // original starter sits at (1,2) and its duplicate was put in the first free cell, (1,0).
        // The swap moves the duplicate to (1,1), next to the centre.
        foreach (int index in duplicateRows)
        {
            if (index == 1)
            {
                FormationEntry entry = formationMatrix[index, 0];
                formationMatrix[index, 0] = formationMatrix[index, 1];
                formationMatrix[index, 1] = entry;

                entry = formationMatrix[index, 3];
                formationMatrix[index, 3] = formationMatrix[index, 4];
                formationMatrix[index, 4] = entry;
            }
        }

        // The label path converts the Vector2 from GetPositionByLabel back to 0-based indexes and
        // uses that cell only if it is empty.
        foreach (FormationEntry entry in invalidPositions)
        {
            bool placed = false;

            if(!string.IsNullOrEmpty(entry.PlayerPosition))
            {
                Vector2 pos = FormationUtils.GetPositionByLabel(entry.PlayerPosition);
                int x = (int)pos.x - 1;
                int y = (int)pos.y - 1;

                if (x >= 0 && y >= 0 && formationMatrix[x, y] == null)
                {
                    formationMatrix[x, y] = entry;
                    placed = true;
                    Debug.Log("Getting position based on label, player name: " + formationMatrix[x, y].PlayerName);
                }
            }

            if(!placed)
            {
                //Goleiro
                bool isGoalKeeper = formationMatrix[0, 2] == null;

                if (isGoalKeeper)
                {
                    formationMatrix[0, 2] = entry;
                }
                else
                {
                    bool goalKeeperPlaced = true;
                    for (int i = 0; i < 5; i++)
                    {
                        if (formationMatrix[4, i] != null)
                        {
                            goalKeeperPlaced = false;
                            break;
                        }
                    }

                    if(goalKeeperPlaced)
                    {
                        formationMatrix[4, 2] = entry;
                    }
                    else
                    {
                        // This finds, among rows 1 to 3, the one with the fewest players; a tie
                        // goes to the lower row because the comparison is strict.
                        int minRow = -1;
                        int minNumber = 0;
                        for (int i = 1; i <= 3; i++)
                        {
                            int number = 0;
                            for (int x = 0; x < 5; x++)
                            {
                                if (formationMatrix[i, x] != null)
                                {
                                    number++;
                                }
                            }
    
                            if (minRow == -1 || number < minNumber)
                            {
                                minRow = i;
                                minNumber = number;
                            }
                        }

                        // start is the first occupied column in that row, or 0 if the row is
                        // empty. Example: players at columns 3 and 4 give start 3, so the entry
                        // goes to the mirror cell 4-3 = 1. Otherwise the centre is used if free,
                        // else the first free cell from start onward; if none is free, the entry
                        // stays off the grid.
                        int start = 0;
                        for (int y = 0; y < 5; y++)
                        {
                            if (formationMatrix[minRow, y] != null)
                            {
                                start = y;
                                break;
                            }
                        }

                        if (start > 2)
                        {
                            formationMatrix[minRow, 4 - start] = entry;
                        }
                        else if (formationMatrix[minRow, 2] == null)
                        {
                            formationMatrix[minRow, 2] = entry;
                        }
                        else
                        {
                            for (int i = start; i < 5; i++)
                            {
                                if (formationMatrix[minRow, i] == null)
                                {
                                    formationMatrix[minRow, i] = entry;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            Debug.Log("invalid placed, player name: " + entry.PlayerName);
        }


        // count is the number of starters now on the grid; the loop below runs only while it is
        // above 11.
        int count = 0;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (formationMatrix[i, j] != null)
                {
                    count++;
                }
            }
        }

        //Remove Duplicates
        while (count > 11 && invalidEntries.Count > 0)
        {
            foreach (FormationEntry entry in invalidEntries)
            {
                int x = entry.PosX - 1;
                int y = entry.PosY - 1;

                if (formationMatrix[x, y] == null)
                {
                    invalidEntries.Remove(entry);
                    break;
                }

                Debug.Log("Remove Duplicate , player name: " + formationMatrix[x, y].PlayerName);

                formation.Remove(formationMatrix[x, y]);
                formationMatrix[x, y] = null;                

                invalidEntries.Remove(entry);
                count--;
                break;
            }
        }

        //Fix rows
        for (int i = 0; i < 5; i++)
        {
            List<int> spots = new List<int>();
            for (int j = 0; j < 5; j++)
            {
                if (formationMatrix[i, j] != null)
                {
                    spots.Add(j);
                }
            }

            switch (spots.Count)
            {
                // A lone player in a row is moved to the centre column 2.
                case 1:

                    bool goalKeeper = spots[0] == 2;

                    if (!goalKeeper)
                    {
                        int oldSpot = spots[0];

                        formationMatrix[i, 2] = formationMatrix[i, oldSpot];
                        formationMatrix[i, oldSpot] = null;
                    }

                    break;

                case 2:

                    int start = spots[0];
                    int end = spots[1];

                    // In rows 0 to 3, a pair ends up at columns (0,4) or (1,3). Example: (2,3)
                    // sends the centre player to column 1, giving (1,3); (3,4) moves the column-4
                    // player to 4-3 = 1, giving (1,3); (0,1) moves the second player to column 4,
                    // giving (0,4).
                    if (i != 4)
                    {

                        if (!((start == 0 && end == 4) || (start == 1 && end == 3)))
                        {
                            if (start == 2)
                            {
                                switch (end)
                                {
                                    case 3:
                                        formationMatrix[i, 1] = formationMatrix[i, start];
                                        break;
                                    case 4:
                                        formationMatrix[i, 0] = formationMatrix[i, start];
                                        break;
                                }

                                formationMatrix[i, start] = null;
                            }
                            else if (end == 2)
                            {
                                switch (start)
                                {
                                    case 0:
                                        formationMatrix[i, 4] = formationMatrix[i, end];
                                        break;
                                    case 1:
                                        formationMatrix[i, 3] = formationMatrix[i, end];
                                        break;
                                }

                                formationMatrix[i, end] = null;
                            }
                            else
                            {
                                formationMatrix[i, 4 - start] = formationMatrix[i, end];
                                formationMatrix[i, end] = null;
                            }
                        }
                    }
                    else
                    {
                        // In row 4, every pair ends at columns (1,3). Example: (0,1) first moves
                        // column 1 to column 3, then column 0 to column 1. (0,4) moves column 0 to
                        // 1 and column 4 to 3.
                        if (end == 1)
                        {
                            formationMatrix[i, 3] = formationMatrix[i, end];
                            formationMatrix[i, end] = null;

                            end = 3;
                        }

                        if (start != 1)
                        {
                            formationMatrix[i, 1] = formationMatrix[i, start];
                            formationMatrix[i, start] = null;
                        }

                        if (end != 3)
                        {
                            formationMatrix[i, 3] = formationMatrix[i, end];
                            formationMatrix[i, end] = null;
                        }
                    }

                    break;
                case 3:

                    start = spots[0];
                    int middle = spots[1];
                    end = spots[2];

                    // Only the pattern (0,2,4) stays as it is. Otherwise the middle player is
                    // moved to column 2; if the player at column 2 is the outer one, that player
                    // is first moved aside to 3 or 1. The outer player is then mirrored to
                    // 4-start. Example: (0,1,2) becomes (0,1,3), then (0,2,3), then (0,2,4);
                    // (2,3,4) becomes (1,3,4), then (1,2,4), then (1,2,3).
                    if (!(middle == 2 && ((start == 0 && end == 4) || (start == 2 && end == 3))))
                    {
                        if (middle != 2)
                        {
                            if (middle == 1)
                            {
                                if (end == 2)
                                {
                                    formationMatrix[i, 3] = formationMatrix[i, end];
                                    formationMatrix[i, end] = null;

                                    end = 3;
                                }
                            }
                            else if (middle == 3)
                            {
                                if (start == 2)
                                {
                                    formationMatrix[i, 1] = formationMatrix[i, start];
                                    formationMatrix[i, start] = null;

                                    start = 1;
                                }
                            }

                            formationMatrix[i, 2] = formationMatrix[i, middle];
                            formationMatrix[i, middle] = null;

                            middle = 2;
                        }

                        if (!((start == 0 && end == 4) || (start == 1 && end == 3)))
                        {
                            formationMatrix[i, 4 - start] = formationMatrix[i, end];
                            formationMatrix[i, end] = null;
                        }
                    }

                    break;

                case 4:

                    // With four players and the centre filled, one of columns 0, 1, 3 or 4 is
                    // empty, so the four are spread onto those columns. Column 4 is assigned
                    // before column 3, so spots[3] is read before column 3 can be overwritten.
                    // Example: (0,1,2,3) becomes 0, 1, then 3 from the old column 2, then 4 from
                    // the old column 3.
                    if (formationMatrix[i, 2] != null)
                    {
                        formationMatrix[i, 0] = formationMatrix[i, spots[0]];
                        formationMatrix[i, 4] = formationMatrix[i, spots[3]];
                        formationMatrix[i, 1] = formationMatrix[i, spots[1]];
                        formationMatrix[i, 3] = formationMatrix[i, spots[2]];

                        formationMatrix[i, 2] = null;
                    }

                    break;
            }
        }

        int[] formationCount = new int[5];

        for (int i = 0; i < 5; i++)
        {
            int number = 0;
            for (int j = 0; j < 5; j++)
            {
                FormationEntry entry = formationMatrix[i, j];

                if (entry != null)
                {
                    // The grid's final place is written back as 1-based coordinates, so
                    // UpdateFormation and any later re-render use the corrected values.
                    entry.PosX = i + 1;
                    entry.PosY = j + 1;

                    // A null position becomes an empty string because UpdateFormation calls
                    // PlayerPosition.Equals("SUB") on each entry.
                    if (string.IsNullOrEmpty(entry.PlayerPosition))
                    {
                        entry.PlayerPosition = string.Empty;
                    }

                    number++;
                }
            }

            formationCount[i] = number;
        }

        // Row 0, the goalkeeper, is left out of the label, and rows 2 and 3 are summed. Example:
        // rows holding 1, 4, 3, 1 and 2 players give "4-4-2".
        formationStr = formationCount[1] + "-" + (formationCount[2] + formationCount[3]) + "-" + formationCount[4];

        return true;
    }

    /// <summary>
    /// Walks the list once. Substitutes fill the substitute slots in order, and starters fill the
    /// pooled pitch items in order at the pitch position given for their grid cell. Anything beyond
    /// the available slots is only logged.
    /// </summary>
    private void UpdateFormation(List<FormationEntry> formationList)
    {
        int usedSubstitutes = 0;
        int usedFormation = 0;

        foreach (FormationEntry playerEntry in formationList)
        {
            if (playerEntry.PlayerPosition.Equals("SUB"))
            {     
                if(usedSubstitutes < SubstitutesList.transform.childCount)
                {
                    SubstitutesList.transform.GetChild(usedSubstitutes).GetComponent<SubstitutionalItem>().UpdateUI(playerEntry);
                    SubstitutesList.transform.GetChild(usedSubstitutes).gameObject.SetActive(true);

                    usedSubstitutes++;
                }
                else
                {
                    Debug.Log("Substitutes number " + usedSubstitutes);
                }
            }
            else
            {   
                if(usedFormation < formationGroup.transform.childCount)
                {
                    formationItems[usedFormation].UpdateUI(playerEntry);

                    formationItems[usedFormation].transform.localPosition = FormationUtils.GetPlayerPosition(playerEntry.PosX, playerEntry.PosY);
                    // In Unity UI a first sibling is drawn beneath the others, so each later
                    // starter ends up drawn under the ones set before it.
                    formationItems[usedFormation].transform.SetAsFirstSibling();

                    formationItems[usedFormation].gameObject.SetActive(true);

                    usedFormation++;
                }
                else
                {
                    Debug.Log("Formation number " + (usedFormation + 1) + " PlayerName " + playerEntry.PlayerName);
                }
            }
        }

        // The list is padded with blank slots to the next group of 4, 8 or 12. Example: 5
        // substitutes give number 8, so slots 5 to 7 are shown empty.
        int number;
        if (usedSubstitutes <= 4)
        {
            number = 4;
        }
        else if (usedSubstitutes <= 8)
        {
            number = 8;
        }
        else
        {
            number = 12;
        }

        for (int i = usedSubstitutes; i < number; i++)
        {
            SubstitutesList.transform.GetChild(i).GetComponent<SubstitutionalItem>().UpdateUI(null);
            SubstitutesList.transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The arrow is in its "on" state while the view is in its lower half. A click rotates the
    /// arrow in two steps and scrolls the view to the other end: to the bottom (0) when the arrow
    /// was on, to the top (1) when it was off. autoScroll stays true until that scroll tween calls
    /// ResetAutoScroll.
    /// </summary>
    public void ShowSubstitutes()
    {
        GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);

        bool opened = Arrow.isOn;

        autoScroll = true;

        if (opened)
        {
            TweenAnimator.Instance.AddAnimation(new LocalRotationTweenAnimation(Arrow.gameObject.transform,270,0,ANIMATION_TIME));
            TweenAnimator.Instance.AddAnimation(new LocalRotationTweenAnimation(Arrow.gameObject.transform,0,90,ANIMATION_TIME,ANIMATION_TIME));

            TweenAnimator.Instance.AddAnimation(new VerticalScrollTweenAnimation(ScrollView, 0, ANIMATION_TIME * 3,0, ResetAutoScroll));
        }
        else
        {
            TweenAnimator.Instance.AddAnimation(new LocalRotationTweenAnimation(Arrow.gameObject.transform, 90, 0, ANIMATION_TIME));
            TweenAnimator.Instance.AddAnimation(new LocalRotationTweenAnimation(Arrow.gameObject.transform, 0, 270, ANIMATION_TIME, ANIMATION_TIME));

            TweenAnimator.Instance.AddAnimation(new VerticalScrollTweenAnimation(ScrollView, 1, ANIMATION_TIME * 3,0, ResetAutoScroll));
        }
    }

    /// <summary>
    /// The 0.5 threshold in both tests means the arrow flips only when the scroll position crosses
    /// the middle in the direction that disagrees with its current state, not on every scroll
    /// event.
    /// </summary>
    public void Scroll()
    {
        if (autoScroll) return;

        if (ScrollView.verticalNormalizedPosition >= 0.5f && Arrow.isOn)
        {          
            Arrow.isOn = false;

            TweenAnimator.Instance.AddAnimation(new LocalRotationTweenAnimation(Arrow.gameObject.transform, 90, 0, ANIMATION_TIME));
            TweenAnimator.Instance.AddAnimation(new LocalRotationTweenAnimation(Arrow.gameObject.transform,0,270,ANIMATION_TIME,ANIMATION_TIME));
        }
        else if (ScrollView.verticalNormalizedPosition < 0.5f && !Arrow.isOn)
        {
            Arrow.isOn = true;

            TweenAnimator.Instance.AddAnimation(new LocalRotationTweenAnimation(Arrow.gameObject.transform, 270, 0, ANIMATION_TIME));
            TweenAnimator.Instance.AddAnimation(new LocalRotationTweenAnimation(Arrow.gameObject.transform,0,90,ANIMATION_TIME,ANIMATION_TIME));
        }
    }

    private void ResetAutoScroll()
    {
        autoScroll = false;
    }

    /// <summary>
    /// The event may be about another match or arrive while the page is inactive, so the method
    /// redraws only for the shown match while this object is active.
    /// </summary>
    private void LoadFormation(string matchId)
    {
        if (gameObject.activeSelf && matchId.Equals(match.Id))
        {
            RenderFormation(selectedTeam);
        }
    }
}
