/*
 * Holds the air and road values recorded for one timestamp.
 */
using System;

namespace SpreadConvert
{
    public class CSData
    {
        public double Air;
        public double Road;
        public DateTime Dt; 
        public CSData(DateTime dt, double air, double road)
        {
            Air = air;
            Dt = dt;
            Road = road;
        }
    }
}
