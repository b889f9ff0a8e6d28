/*
 * Builds the settings element for the ada service, with one child element per variable.
 */
using agsXMPP.Xml.Dom;
using ADAShared.Objects;

namespace ADA.Connections
{
    /// <summary>
    /// The ada service's settings element; new, it holds every RemoteSettings variable.
    /// </summary>
    public class SettingsManager : Element
    {
        public SettingsManager() : base("settings", "urn:ada:settings")
        {
            foreach (Variable variable in Statics.RemoteSettings.Variables)
            {
                Add(variable);
            }
        }

        public void Add(Variable variable)
        {
            // Each variable becomes a "variable" child, with the name as an attribute and the
            // value as its text.
            Element element = new Element("variable", null);
            element.SetAttribute("name", variable.Name);
            element.Value = variable.Value;
            AddChild(element);
        }
    }
}
