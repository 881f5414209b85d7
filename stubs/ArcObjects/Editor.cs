// Stand-in for ArcMap/ArcObjects, which can't be had here: the editor extension. The host
// starts and stops the edit session; the tool wraps its edits in operations.
using System;

namespace ESRI.ArcGIS.Editor
{
    public enum esriEditState
    {
        esriStateNotEditing,
        esriStateEditing
    }

    public interface IEditor
    {
        esriEditState EditState { get; }
        void StartOperation();
        void StopOperation(string MenuText);
        void AbortOperation();
    }

    public class EditorClass : IEditor
    {
        private bool InOperation;

        public esriEditState EditState { get; private set; }

        public void StartEditing()
        {
            EditState = esriEditState.esriStateEditing;
        }

        public void StopEditing()
        {
            EditState = esriEditState.esriStateNotEditing;
            InOperation = false;
        }

        public void StartOperation()
        {
            if (EditState != esriEditState.esriStateEditing || InOperation)
                throw new InvalidOperationException("No edit session, or an operation is already open.");
            InOperation = true;
        }

        public void StopOperation(string MenuText)
        {
            EndOperation();
        }

        /// <summary>
        /// This stub only closes the operation; ArcObjects' AbortOperation also rolls back the
        /// edits made since StartOperation.
        /// </summary>
        public void AbortOperation()
        {
            EndOperation();
        }

        private void EndOperation()
        {
            if (!InOperation)
                throw new InvalidOperationException("No operation is open.");
            InOperation = false;
        }
    }
}
