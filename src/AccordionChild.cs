/*
 * Carries one row's slide container, fade group and height for Accordion animations.
 */
using UnityEngine;

public class AccordionChild : MonoBehaviour
{
    public RectTransform Container;
    public CanvasGroup Group;

    public float Height;
}
