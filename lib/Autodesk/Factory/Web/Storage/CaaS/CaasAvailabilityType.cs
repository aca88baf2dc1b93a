namespace Autodesk.Factory.Web.Storage.CaaS
{
    /// <summary>Who sees a published asset: its publisher alone, or every user of the application.</summary>
    public enum CaasAvailabilityType { Private, App }
}
