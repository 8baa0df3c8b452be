/*
 * Holds the link between a label object, identified by ObjectId, and a property path, a binding
 * name and an optional format. DesignPageInfo.RestoreDesignPage hands each one to the glyph whose
 * ComponentName equals ObjectId.
 */
namespace Alnotor.Printing.Labels
{
    public class DataBinding
    {
        string bindingName;
        string objectId;
        string propertyPath;
        string format;

        public DataBinding(string objectId, string propertyPath, string bindingName, string format)
        {
            this.objectId = objectId;
            this.propertyPath = propertyPath;
            this.bindingName = bindingName;
            this.format = format;
        }

        /// <summary>
        /// Leaves Format null.
        /// </summary>
        public DataBinding(string objectId, string propertyPath, string bindingName) : this(objectId, propertyPath, bindingName, null)
        {
        }

        public DataBinding()
        {

        }

        public string BindingName
        {
            get { return bindingName; }
            set { bindingName = value; }
        }

        public string ObjectId
        {
            get { return objectId; }
            set { objectId = value; }
        }

        /// <summary>
        /// Exposes the propertyPath field under the name PropertyName.
        /// </summary>
        public string PropertyName
        {
            get { return propertyPath; }
            set { propertyPath = value; }
        }

        public string Format
        {
            get { return format; }
            set { format = value; }
        }
    }
}
