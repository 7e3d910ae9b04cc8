// Stand-in for the engine's text component, not the real one: it keeps the text that it is given.
namespace TMPro;

public class TMP_Text : UnityEngine.Component
{
    public string text = "";

    public void SetText(string sourceText) => text = sourceText;
}
