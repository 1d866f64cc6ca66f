/*
 * Draws a parking spot as a circle sized to its real radius at the given map zoom, with the
 * parking data as DataContext.
 */
namespace GaltaRa.AIManager.View.Controlls
{
    using GaltaRa.AIManager.View.Util;
    using GaltaRa.Common.FlightSimulator.Airports;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ParkingSpotMarker.xaml
    /// </summary>
    public partial class ParkingSpotMarker : UserControl
    {
        public ParkingSpotMarker(Parking_FlightSimulator parking, double ZoomLevel)
        {
            this.InitializeComponent();
            // DataContext must be set before layout, which reads the parking back from it.
            this.DataContext = parking;
            this.layout(ZoomLevel);
        }

        private void layout(double ZoomLevel)
        {
            var RadiusParking = ((Parking_FlightSimulator)this.DataContext).Radius;
            var MetersPerPixel = BingMapsScaleValue.Local(((Parking_FlightSimulator)this.DataContext).Location.getLAT(), ZoomLevel);
            // The sign of the scale value is dropped so the circle size is never negative.
            if (MetersPerPixel < 0)
                MetersPerPixel = MetersPerPixel * -1;
            // Example: a radius of 20 at 0.5 meters per pixel gives a 40-pixel radius, so an
            // 80-pixel circle.
            double markerRadius = RadiusParking / MetersPerPixel;
            this.elipse.Width = markerRadius * 2;
            this.elipse.Height = markerRadius * 2;
            // The gate label is shown only above zoom 15; at 15 or below it keeps its markup
            // visibility.
            if (ZoomLevel > 15)
            {
                this.labelGateName.Visibility = Visibility.Visible;
            }
            this.UpdateLayout();

        }
    }
}
