/*
 * Sends security creation, drop-data reading and XML reading to one concrete factory, held in the
 * static Factory field. Callers use the static methods, and each forwards to the matching abstract
 * method that a subclass implements. Factory must be assigned before any static call; otherwise
 * the call throws NullReferenceException.
 */
namespace BelbeNix.BullCharts.Common;
public abstract class SecurityFactory
{
    public static SecurityFactory Factory;
    public SecurityFactory()
    {
    }
    public static Security Create(string symbol)
    {
        return Factory.CreateSecurity(symbol);
    }
    public static bool GetDroppedSecurityPresent(System.Windows.Forms.IDataObject dropObject)
    {
        return Factory.FactGetDroppedSecurityPresent(dropObject);
    }
    public static Security GetDroppedSecurity(System.Windows.Forms.IDataObject dropObject)
    {
        return Factory.FactGetDroppedSecurity(dropObject);
    }
    public static Security ReadXmlSecurity(System.Xml.XmlReader reader, bool SkipLoadInfoMetastock)
    {
        return Factory.FactReadXmlSecurity(reader, SkipLoadInfoMetastock);
    }
    public static Security ReadXmlSecurity(System.Xml.XmlReader reader)
    {
        // The single-argument form passes false for SkipLoadInfoMetastock.
        return ReadXmlSecurity(reader, false);
    }
    protected abstract Security CreateSecurity(string symbol);
    protected abstract bool FactGetDroppedSecurityPresent(System.Windows.Forms.IDataObject dropObject);
    protected abstract Security FactGetDroppedSecurity(System.Windows.Forms.IDataObject dropObject);
    protected abstract Security FactReadXmlSecurity(System.Xml.XmlReader reader);
    protected abstract Security FactReadXmlSecurity(System.Xml.XmlReader reader, bool SkipLoadInfoMetastock);
}
