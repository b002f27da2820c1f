using Xilium.CefGlue;

namespace RalroRa
{
    /// <summary>
    /// The application object handed to the browser runtime at start.
    /// </summary>
    class DemoApp : CefApp
    {
    }
}
