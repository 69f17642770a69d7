/*
 * Positions and fills a tutorial speech bubble. Each call sets its text, minimum height and
 * position, and picks the character icon. It shows either a continue button or an instruction
 * line, never both.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
    public Transform Container;
    public LayoutElement ContentSize;
    public Text Content;
    public Image CharacterIcon;
    public Sprite OtherCharacterIcon;
    public GameObject ContinueButton;
    public Text InstructionsText;

    /// <summary>
    /// Preset local positions for the bubble that callers can pass to UpdatePopupUI.
    /// </summary>
    public static Vector3 TUTORIAL_POPUP_LOWER_POSITION = new Vector3 (0, -340, 0);
    public static Vector3 TUTORIAL_POPUP_MIDDLE_POSITION = new Vector3 (0, -285, 0);
    public static Vector3 TUTORIAL_POPUP_UPPER_POSITION = new Vector3 (0, -70, 0);

    public void UpdatePopupUI (string content, float height, Vector3 position, bool pointUp = false, string instructions = null)
    {
        Content.text = content;
        ContentSize.minHeight = height;
        Container.localPosition = position;
        // A null override makes the Image fall back to its own sprite, so the alternate icon
        // appears only when pointUp is true.
        CharacterIcon.overrideSprite = pointUp ? OtherCharacterIcon : null;
        // Null instructions means the player advances with the continue button. Any other string,
        // even an empty one, hides the button and shows the text.
        if (instructions == null)
        {
            ContinueButton.SetActive (true);
            InstructionsText.gameObject.SetActive (false);
        }
        else
        {
            ContinueButton.SetActive (false);
            InstructionsText.gameObject.SetActive (true);
            InstructionsText.text = instructions;
        }
    }

}
