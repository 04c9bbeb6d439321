using System.Collections;

namespace BelraBex
{
    /// <summary>
    /// The name of an HTML tag with its attributes in the order they were read.
    /// </summary>
    public class AttributeList
    {
        protected ArrayList mList = new ArrayList();

        public string Name { get; set; }

        public ArrayList List
        {
            get { return mList; }
        }

        public void Add(Attribute pAttribute)
        {
            mList.Add(pAttribute);
        }

        public void Clear()
        {
            mList.Clear();
        }

        /// <summary>The attribute at pIndex, or null past the end.</summary>
        public Attribute this[int pIndex]
        {
            get { return pIndex >= 0 && pIndex < mList.Count ? (Attribute)mList[pIndex] : null; }
        }
    }
}
