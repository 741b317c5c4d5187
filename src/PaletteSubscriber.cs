/*
 * Turns a palette manager's integer colour table into 64 WPF colours and raises them through
 * PaletteEvent. The constructor attaches this object to the manager as an observer, and Dispose
 * detaches it. EmitPaletteEvent pulls a fresh table on demand and hands it to
 * NotifyPaletteChanged, which does the conversion and raises the event.
 */
using System;
using System.Windows.Media;
using Lornevia.CommonAndInterfaces.Interop.PaletteControl;

namespace Lornevia.ViewManagement.ProcessProxy
{

    /// <summary>
    ///  Wrapper class that subscribe to palette information
    /// and notifies any changes to its subscribers
    /// </summary>
    internal class PaletteSubscriber : IPaletteObserver, IDisposable
    {
        #region Private member variable declerations
        /// <summary>
        /// Size of the buffer allocated for GetColorTable; NotifyPaletteChanged reads only entries
        /// 1 to 64 of it.
        /// </summary>
        private const int NUMBER_OF_DISTRIBUTED_COLORS = 256;
        #endregion

        
        IPaletteManager _paletteManager;


        public PaletteSubscriber(IPaletteManager paletteManager)
        {
            _paletteManager = paletteManager;
            Initialize();
        }
        
        #region Destructor used to clear any used resources
        ~PaletteSubscriber()
        {
            Dispose(false);
        }
        #endregion
        #region Palette changed event

        public event EventHandler<PaletteEventArgs> PaletteEvent;

        void OnPaletteEvent(PaletteEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value,
            // even if a handler unsubscribes in between.
            EventHandler<PaletteEventArgs> handler = PaletteEvent;
            if (handler != null)
                handler(this, e);

        }
        #endregion
       
        #region Public function to emit palette information
        public void EmitPaletteEvent()
        {
            if (_paletteManager != null)
            {
                int[] colorTable = new int[NUMBER_OF_DISTRIBUTED_COLORS];
                // The buffer is passed by ref, so the manager may fill it or replace it with
                // another array.
                _paletteManager.GetColorTable(ref colorTable);
                NotifyPaletteChanged(colorTable);
            }
        }
        #endregion
        #region Method to convert tru plalette color table and emits send it to subscribers
        /// <summary>
        /// Reads entries 1 to 64, so the table needs at least 65 elements or an
        /// IndexOutOfRangeException is thrown. Each int holds red in its low byte, green next and
        /// blue in the third byte, e.g. 0x336699 gives R=0x99, G=0x66, B=0x33. The top byte is
        /// ignored.
        /// </summary>
        public void NotifyPaletteChanged(int[] saColorTable)
        {
            Color[] colors = new Color[64];
            byte R, G, B;
            int color;
            for (int i = 0; i < 64; i++)
            {
                //Skip first element in ctable due to special handling for empty channels.
                color = saColorTable[i + 1];
                {
                    R = (byte)(color & 0xFF);
                    G = (byte)((color & 0xFF00) >> 8);
                    B = (byte)((color & 0xFF0000) >> 16);
                    colors[i] = Color.FromRgb(R, G, B);
                }
            }
            PaletteEventArgs paletteArgs = new PaletteEventArgs(colors);
            OnPaletteEvent(paletteArgs);
        }
        #endregion
        /// <summary>
        ///  Function to initilize polling data from tru
        /// </summary>
        void Initialize()
        {
            if (_paletteManager != null)
            {
                _paletteManager.Attach(this);
            }
        }
        #region IDisposable Members

        /// <summary>
        /// SuppressFinalize follows because detaching has already been done, so the finalizer's
        /// Dispose(false) is not needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)
        protected void Dispose(bool disposing)
        {
            //If not alrealdy disposed
            if (disposing && !isDisposed)
                if (_paletteManager != null)
                {
                    // Detaching happens only on the Dispose() path and only once, guarded by
                    // isDisposed. The finalizer path just drops the reference.
                    _paletteManager.Detach(this);
                }
            _paletteManager = null;
            isDisposed = true;
        }
        
        private bool isDisposed;
     }
        #endregion
}
