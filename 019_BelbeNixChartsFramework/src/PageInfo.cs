/*
 * Captures a browser form's service, symbol flag, symbol, image index and title as a serializable
 * page record, and keeps the URL only for titles containing "Depth".
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace BelbeNix.ChartsFramework
{
    [Serializable]
    public class PageInfo : ISerializable
    {
        public string ServiceName;
        public bool SymbolRequired;
        public string Symbol;
        public int ImageIndex;
        public string Url;
        public string Title;

        public PageInfo(IFormBrowser frm)
        {
            ServiceName = frm._serviceName;
            SymbolRequired = frm._symbolRequired;
            Title = frm.TitleName;
            // The check is case-sensitive; for other titles Url stays null.
            if ((Title != null) && (Title.IndexOf("Depth") > -1))
            {
                Url = frm.URL;
            }
            // With no security on the form, Symbol stays null.
            if (frm._security != null)
                Symbol = frm._security.Symbol;
            ImageIndex = frm.ImageIndex;
        }

        protected PageInfo(SerializationInfo info, StreamingContext context)
        {
            Utils.Serialization.DeSerialize(this, info, context, typeof(PageInfo));
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Utils.Serialization.Serialize(this, info, context, typeof(PageInfo));
        }
    }
}
