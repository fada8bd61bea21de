using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    /// <summary>
    /// Removes the native underline of an Editor.
    /// </summary>
    public class BorderlessEditorEffect : RoutingEffect
    {
        public BorderlessEditorEffect() : base("garbeRex.Patient.BorderlessEditorEffect")
        {
        }
    }
}
