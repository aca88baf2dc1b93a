namespace Autodesk.Factory.Models
{
    public sealed partial class ProductInstance
    {
        /// <summary>The product's path: the display names from its top product down to it, joined by '/'.</summary>
        public string PathName
        {
            get
            {
                var parent = ParentInstance;
                return parent == null ? DisplayName : parent.PathName + "/" + DisplayName;
            }
        }
    }
}
