/*
 * Pairs an integer HandCode with a latitude and longitude, all set by the constructor.
 */
namespace SpreadConvert
{
    class GPSInfo
    {
        public int HandCode = 0;
        public double Latitude = 0;
        public double Longitude = 0;

        public GPSInfo(int hc, double lat, double lon)
        {
            HandCode = hc;
            Latitude = lat;
            Longitude = lon;
        }
    }
}
