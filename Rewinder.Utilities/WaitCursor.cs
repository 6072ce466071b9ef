using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Rewinder.Utilities
{
    /// <summary>
    /// Shows the wait cursor from construction until Dispose. Use it in a using block so the
    /// previous cursor comes back even if the work throws.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        [DebuggerHidden]
        public WaitCursor()
        {
            // Saved first so Dispose can put back whatever cursor was showing, not just the
            // default one.
            originalCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

        }
        
        #region IDisposable Members
        private Cursor originalCursor;
        private bool isDisposed = false;

        ///<summary>
        ///Methods to Dispose of this object. You should 
        ///set to null any large objects to make sure they can be garbage collected.
        ///</summary>
        ///<param name="disposing">Called from Dispose should be true.</param>
        [DebuggerHidden]
        protected virtual void Dispose(bool disposing) {
            // A second Dispose call does nothing, so the cursor is restored at most once.
            if(!isDisposed)
            {
                if(disposing)
                {
                    // Dispose of managed resources
                    Cursor.Current = originalCursor;
                }
            }
            isDisposed = true;       
        }
        ///<summary>
        ///Method to dispose of this object.
        ///</summary>
        [DebuggerHidden]
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);     
        }

        #endregion
    }
}
