/*
 * Pairs a shown label with a type string passed to CircularView callbacks.
 */
namespace UnityEngine.UI.Extensions
{
    public class CircularViewItem
    {
        public string Label;
        public string Type;

        public CircularViewItem(string label, string type)
        {
            Label = label;
            Type = type;
        }
    }
}
