namespace GaltaRa.Common.Flightplans.Configuration
{
    /// <summary>
    /// Where a repaint is installed: with the airline traffic, as general aviation or as kiosk
    /// ground services
    /// </summary>
    public enum TargetInstallation
    {
        Airline,
        General_Aviation,
        KioskGroundServices
    }
}
