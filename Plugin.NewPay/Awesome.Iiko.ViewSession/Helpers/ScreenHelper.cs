using System;
using System.Linq;
using System.Windows.Forms;

namespace Awesome.Iiko.ViewSession.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>
        /// Первый экран, подходящий под условие, или null
        /// </summary>
        public static Screen GetScreen(Func<Screen, bool> predicate)
        {
            // Null when no screen matches; with several matches the first one in AllScreens order
            // is used.
            return Screen.AllScreens.FirstOrDefault(predicate);
        }
    }
}
