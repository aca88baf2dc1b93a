using System;

namespace Autodesk.Factory.Models
{
    /// <summary>What happened to an object of the model (or what is about to happen, for Deleting).</summary>
    public enum ModifyCode { Add, Create, CreateCopy, Created, Posted, Edit, Update, Repositioned, Deleting, Delete, Deleted, Erase, Erased }

    /// <summary>An object of the model changed.</summary>
    public class ObjectModifiedEventArgs<T> : EventArgs
    {
        public ObjectModifiedEventArgs(T objectModified, ModifyCode changeCode)
        {
            ObjectModified = objectModified;
            ChangeCode = changeCode;
        }

        public T ObjectModified { get; }

        public ModifyCode ChangeCode { get; }
    }

    /// <summary>An object was added to or taken from the objects of its kind that the model holds.</summary>
    public class ObjectContainerModifiedEventArgs<T> : ObjectModifiedEventArgs<T>
    {
        public ObjectContainerModifiedEventArgs(T objectModified, ModifyCode changeCode) : base(objectModified, changeCode) { }
    }

    /// <summary>A connection of an object of the model (a link from or to it) changed.</summary>
    public class ConnectionModifiedEventArgs<T> : ObjectModifiedEventArgs<T>
    {
        public ConnectionModifiedEventArgs(T objectModified, ModifyCode changeCode) : base(objectModified, changeCode) { }
    }
}
