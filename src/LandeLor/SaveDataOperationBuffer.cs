using System.Collections.Generic;

namespace LandeLor
{
    /// <summary>
    /// Runs queued save and load operations one at a time, in the order they were added.
    /// </summary>
    public class SaveDataOperationBuffer
    {
        List<SaveDataOperation> operations;

        public SaveDataOperationBuffer()
        {
            operations = new List<SaveDataOperation>();
        }

        public void AddOperation(SaveDataOperation operation)
        {
            operations.Add(operation);

            // Only the first entry starts; later ones wait for the running one to finish.
            if (operations.Count == 1)
            {
                ExecuteNext();
            }
        }

        void ExecuteNext()
        {
            if (operations.Count == 0)
            {
                return;
            }
            operations[0].Execute(OperationComplete);
        }

        void OperationComplete()
        {
            operations.RemoveAt(0);
            ExecuteNext();
        }
    }
}
