using System.Linq;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    public static partial class OperationUtils
    {
        /// <summary>
        /// Moves an operation of a job to just after another of its operations, or to the start of the job when none is
        /// given: the operations around its old place link to each other, and it links on to the one that followed its new
        /// place. Each operation keeps its own link's values.
        /// </summary>
        public static void RepositionChildOperation(OperationInstance job, OperationInstance operation, OperationInstance after)
        {
            if (operation.Equals(after) || !job.Operations.Contains(operation)) return;
            var previous = operation.ObjectId.Use(op => op.PreviousOperation);
            var next = operation.ObjectId.Use(op => op.NextOperation.NextOperation);
            if (previous.IsNull)
                job.ObjectId.UseForWrite(op => op.RootOperation = next);
            else
                previous.UseForWrite(op => op.NextOperation.NextOperation = next);
            if (!next.IsNull)
                next.UseForWrite(op => op.PreviousOperation = previous);

            var following = after == null ? job.ObjectId.Use(op => op.RootOperation) : after.ObjectId.Use(op => op.NextOperation.NextOperation);
            if (after == null)
                job.ObjectId.UseForWrite(op => op.RootOperation = operation.ObjectId);
            else
                after.ObjectId.UseForWrite(op => op.NextOperation.NextOperation = operation.ObjectId);
            operation.ObjectId.UseForWrite(op =>
            {
                op.PreviousOperation = after?.ObjectId ?? DatabaseServices.ObjectId<Operation>.Null;
                op.NextOperation.NextOperation = following;
            });
            if (!following.IsNull)
                following.UseForWrite(op => op.PreviousOperation = operation.ObjectId);
            ModelsContainer.OnContainerModified(operation, ModifyCode.Repositioned);
        }
    }
}
