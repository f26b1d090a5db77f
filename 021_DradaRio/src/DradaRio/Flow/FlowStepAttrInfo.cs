/*
 * Holds one named attribute of a workflow step as a name, an untyped value and a type tag.
 */
namespace DradaRio.Flow
{
    public class FlowStepAttrInfo
    {
        private string _AtrrName;
        private object _Value;
        private FlowStepAttrInfoTypeEnum _ValueType;
        public string AtrrName
        {
            get
            {
                return _AtrrName;
            }
            set
            {
                _AtrrName = value;
            }
        }
        /// <summary>
        /// Value is stored as object, so readers must cast it. ValueType is kept beside it and is
        /// not checked against Value here.
        /// </summary>
        public object Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }
        public FlowStepAttrInfoTypeEnum ValueType
        {
            get
            {
                return _ValueType;
            }
            set
            {
                _ValueType = value;
            }
        }

    }
}
