/*
 * Event data for a palette change. The colour array reference is stored as given, so the sender
 * and every handler share one array.
 */
using System.Windows.Media;
using System;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class PaletteEventArgs : EventArgs
    {
        private Color[] _colors;

        public PaletteEventArgs(Color[] color)
        {
            _colors = color;
        }
        public Color[] Colors
        {
           get { return _colors; }
        }
    }
}
