using System;
using System.Drawing;

namespace LANREVO
{
    /// <summary>
    /// An image as the central reservation web service stores it. BelraBex maps its gallery images
    /// to and from ImageStruct and sends them binary-serialized, so it stays [Serializable].
    /// </summary>
    [Serializable()]
    public class SdlImage
    {
        [Serializable()]
        public struct ImageStruct
        {
            public Bitmap Image;
            /// <summary>Where the web service files the image: table, image column and key columns.</summary>
            public string TableName;
            public string ImageFieldName;
            public string TagFieldName;
            public string Tag2FieldName;
            public string IsMainFieldName;
            public int TagID;
            public int Tag2ID;
            public int VenueID;
            public bool IsMain;
        }
    }
}
