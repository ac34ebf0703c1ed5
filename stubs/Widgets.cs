// Plain stand-in for the asset-store widget library UIWidgets: not the library. The list view keeps
// its items in a list; the progress bar keeps its value.
using System.Collections.Generic;
using System.Linq;

namespace UIWidgets
{
    public class ProgressbarDeterminateBase : UnityEngine.MonoBehaviour
    {
        public int Value;
    }
}

namespace UIWidgets.Examples
{
    public class LVInputFieldsItem
    {
        public string Text1;
        public string Text2;
        public string Text3;
        public string Text4;

        public override string ToString()
        {
            return string.Join("; ", Text1, Text2, Text3, Text4);
        }
    }

    public class LVInputFields : UnityEngine.MonoBehaviour
    {
        public readonly List<LVInputFieldsItem> DataSource = new List<LVInputFieldsItem>();

        public int SelectedIndex = -1;

        public LVInputFieldsItem SelectedItem
        {
            get { return SelectedIndex >= 0 && SelectedIndex < DataSource.Count ? DataSource[SelectedIndex] : null; }
        }

        public void Clear()
        {
            DataSource.Clear();
            SelectedIndex = -1;
        }

        public string GetDebugInfo()
        {
            return string.Join("\n", DataSource.Select(item => item.ToString()));
        }
    }

    /// <summary>
    /// Fills the list view on its own object.
    /// </summary>
    public class LVInputFieldsTest : UnityEngine.MonoBehaviour
    {
        public void Add(string text1, string text2, string text3, string text4)
        {
            GetComponent<LVInputFields>().DataSource.Add(new LVInputFieldsItem { Text1 = text1, Text2 = text2, Text3 = text3, Text4 = text4 });
        }

        public void Clear()
        {
            GetComponent<LVInputFields>().Clear();
        }
    }
}
