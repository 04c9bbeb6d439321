using System.Collections.Generic;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ZenviDex.Classes
{
    /// <summary>
    /// The room types a report covers: the accommodation product types (and the conference ones
    /// when asked for), all ticked at first. AccProductTypes holds the IDs of the ticked ones.
    /// </summary>
    public class AccProductTypesList : CheckedListBox
    {
        private class Item
        {
            public int ID;
            public string Name;

            public override string ToString()
            {
                return Name;
            }
        }

        public AccProductTypesList()
        {
            CheckOnClick = true;
        }

        public void LoadProductTypes(bool pIncludeConference)
        {
            Items.Clear();
            if (SdlCache.ProductTypes == null)
                return;

            foreach (SdhProductType type in SdlCache.ProductTypes)
            {
                if (SdlCache.IsTypeAccommodation(type.ProductTypeID) || (pIncludeConference && SdlCache.IsTypeConference(type.ProductTypeID)))
                    Items.Add(new Item { ID = type.ProductTypeID, Name = type.Name }, true);
            }
        }

        public List<int> AccProductTypes
        {
            get
            {
                List<int> ids = new List<int>();
                foreach (object item in CheckedItems)
                    ids.Add(((Item)item).ID);
                return ids;
            }
        }
    }
}
