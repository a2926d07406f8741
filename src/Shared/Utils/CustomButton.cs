using Xamarin.Forms;

namespace Shared.Utils
{
    /// <summary>
    /// A button with its own implicit style (see <c>StyleManager</c>), which dims it while it is disabled.
    /// </summary>
    public class CustomButton : Button
    {
    }
}
