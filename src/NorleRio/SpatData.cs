/*
 * Holds one location reading, with slots for the matches found for it.
 */
using System;

namespace NorleRio
{
    public class SpatData
    {
        public DateTime Date;
        public int Id;
        public long SpatialId;
        public double Latitude;
        public double Longitude;
        public bool Done;
        public int Value;
        public string Name;
        /// <summary>
        /// SpatialHelper fills these with up to three nearby object ids and their distances,
        /// closest first.
        /// </summary>
        public long[] ObjIds = new long[3];
        public double[] Dist = new double[3];

        public SpatData(DateTime d, int id, double lat, double lon )
        {
            Date = d;
            Id = id;
            Latitude = lat;
            Longitude = lon;
            Done = false;
        }
    }
}
