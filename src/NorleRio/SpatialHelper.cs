/*
 * Looks up road details for a latitude and longitude through a SQL connection opened in the
 * constructor. GetRoadNetDataEx drives the work: it creates the shared stmt, and FindSpatialMatch
 * fills the SpatData with up to three nearby road element ids ordered by distance. It then finds
 * the first of those elements that has address rows and reads its street, city and house numbers,
 * followed by its traffic direction, toll flag, exit number and road class. Results land in the
 * public properties and, when asked, in the returned SqlHelper. Errors are logged through the
 * MessLog, and whatever was gathered is returned.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;

namespace NorleRio
{
    public class SpatialHelper
    {
        SqlConn conS;
        /// <summary>
        /// Shared between GetRoadNetDataEx and FindSpatialMatch. It is set at the start of each
        /// lookup and nulled in that lookup's finally block.
        /// </summary>
        SqlStmt stmt;
        MessLog messLog;
        /// <summary>
        /// These properties are reset at the start of each lookup, so after a call they describe
        /// only that location.
        /// </summary>
        public string StreetName { get; set; }
        public string City { get; set; }
        public int FirstHouseNumber { get; set; }
        public int LastHouseNumber { get; set; }
        public int Direction { get; set; } 
        public bool Toll { get; set; }
        public string ExitNum { get; set; }
        public int RoadClass { get; set; }
        public string FullAddress { get; set; }

        /// <summary>
        /// A failed connection is only logged; the constructor does not throw.
        /// </summary>
        public SpatialHelper(string spatialConn, MessLog log)
        {
            conS = new SqlConn(spatialConn);
            messLog = log;
            conS.Mess = log;
            if (!conS.dbConnect())
                log.Flush("Unable to connect to the Spatial Database.");
        }

        /// <summary>
        /// Must be called only after stmt is set. MyDistance receives longitude first, then
        /// latitude, then 0.002, and the statement is closed when done.
        /// </summary>
        private bool FindSpatialMatch(SpatData spat)
        {
            int cnt = 0;
            try
            {
                bool fnd = stmt.DoSQLFormat("SELECT * FROM MyDistance({0},{1},0.002) order by distance", spat.Longitude, spat.Latitude);

                while (fnd)
                {
                    spat.ObjIds[cnt] = stmt.lfetch("object_id");
                    spat.Dist[cnt] = stmt.dfetch("distance");
                    cnt++;
                    // Stops when ObjIds and Dist are full; a fourth would overflow the arrays.
                    if (cnt >= spat.ObjIds.Length)
                        break;

                    fnd = stmt.dbSkip();
                }
            }
            catch (Exception e)
            {
                messLog.Flush("FindSpatialMatch() Excp: {0}", e.Message);
            }
            finally
            {
                stmt.Close();
            }

            // True when at least one nearby element was found.
            return (cnt > 0);
        }

        /// <summary>
        /// Always asks for the helper and drops the found flag.
        /// </summary>
        public SqlHelper GetRoadNetSql(SpatData spat)
        {
            bool unused;

            return GetRoadNetDataEx(spat, true, out unused);
        }

        /// <summary>
        /// Runs the same lookup but returns only whether an address was found, leaving the data in
        /// the properties.
        /// </summary>
        public bool GetRoadNet(SpatData spat)
        {
            bool found;
            GetRoadNetDataEx(spat, true, out found);
            return found;
        }

        public SqlHelper GetRoadNetDataEx(SpatData spat, Boolean retHelper, out Boolean found)
        {
            SqlHelper ret = new SqlHelper();
            found = false;

            
            try
            {
                stmt = new SqlStmt(conS);

                found = FindSpatialMatch(spat);  
                StreetName = string.Empty;
                City = string.Empty;
                FirstHouseNumber = 0;
                LastHouseNumber = 0;
                Direction = 0; 
                Toll = false;
                ExitNum = string.Empty;
                RoadClass = 0;
                FullAddress = string.Empty;

                if (found)
                {
                    // From here found becomes true only when a row with a usable street name is
                    // read.
                    found = false;
                    int i = 0;
                    // Elements are tried nearest first. The loop stops at the first element whose
                    // address query returns any rows, even if none of those rows has a street
                    // name, and i then names that element for the queries below.
                    for (; i < spat.ObjIds.Length; i++)
                    {
                        bool fnd = stmt.DoSQLFormat("SELECT HOUSE_NUMBER_STRUCTURE,FIRST_HOUSE_NUMBER,LAST_HOUSE_NUMBER,FULL_STREET_NAME,STANDARD_MUNICIPALITY FROM orn_address_info WITH (nolock) WHERE ROAD_NET_ELEMENT_ID={0} ORDER BY event_id", spat.ObjIds[i]);

                        if (fnd)
                        {
                            // Caps the rows examined per element at six: each skip decrements cnt,
                            // and after the sixth row it reaches 0 and ends the loop.
                            int cnt = 6;
                                                       
                            while (fnd)
                            {
                                string str = stmt.fetch("full_street_name");
                                // Names of two characters or fewer are passed over as unusable.
                                if (str.Length > 2)
                                {
                                    StreetName = str;
                                    City = stmt.fetch("standard_municipality");

                                    if (retHelper)
                                    {
                                        ret.Add("street", str);
                                        ret.Add("city", City);
                                    }

                                    // With structure NONE the house numbers keep their reset value
                                    // of 0 and are not added to the helper.
                                    if (stmt.fetch("HOUSE_NUMBER_STRUCTURE").ToUpper() != "NONE")
                                    {
                                        FirstHouseNumber = stmt.ifetch("FIRST_HOUSE_NUMBER");
                                        LastHouseNumber = stmt.ifetch("LAST_HOUSE_NUMBER");

                                        if (retHelper)
                                        {
                                            ret.Add("first_house_number", FirstHouseNumber);
                                            ret.Add("last_house_number", LastHouseNumber);
                                        }
                                    }

                                             
                                    FullAddress = string.Empty;
                                    // The midpoint uses integer division, so 10 and 21 also give
                                    // 15. A single non-zero number is used as it is.
                                    int houseNumber = 0;

                                    // With both set the result is the midpoint; for 10 and 20 it is 15.
                                    if ((FirstHouseNumber != 0) && (LastHouseNumber != 0))
                                        houseNumber = (LastHouseNumber - FirstHouseNumber) / 2 + FirstHouseNumber;
                                    else if (FirstHouseNumber != 0)
                                        houseNumber = FirstHouseNumber;
                                    else if (LastHouseNumber != 0)
                                        houseNumber = LastHouseNumber;

                                    if (houseNumber != 0)
                                        FullAddress += string.Format("{0} ", houseNumber);
                                    // FullAddress reads "15 Street, City", or just "Street, City"
                                    // when no house number is known.
                                    FullAddress += string.Format("{0}, {1}", StreetName, City);

                                    found = true;
                                    break;
                                }
                                
                                fnd = stmt.dbSkip();
                                if (--cnt <= 0)
                                    fnd = false;
                            }

                            break;
                        }
                    }

                    // i equals the array length only when no element returned address rows, and
                    // then the rest is skipped.
                    if (i < spat.ObjIds.Length)
                    {
                        
                        bool fnd = stmt.DoSQLFormat("SELECT * FROM orn_road_net_element e " +
                                      "WHERE e.FMF_OBJECT_ID = {0}", spat.ObjIds[i]);

            
                        if (fnd)
                        {
                            bool recognised = true;
                            // Any value other than the three listed leaves Direction at its reset
                            // 0 and adds no direction entry.
                            switch (stmt.fetch("direction_of_traffic_flow").ToUpper())
                            {
                                case "BOTH":
                                    Direction = 0;
                                    break;
                                case "NEGATIVE":
                                    Direction = -1;
                                    break;
                                case "POSITIVE":
                                    Direction = 1;
                                    break;
                                default:
                                    recognised = false;
                                    break;
                            }
                            if (recognised)
                            {
                                if (retHelper)
                                    ret.Add("direction", Direction);
                            }
                            
                            recognised = true;
                            // An unrecognised toll value leaves Toll false and adds no toll entry;
                            // NEGATIVE counts as no.
                            switch (stmt.fetch("toll_road_ind").ToUpper())
                            {
                                case "YES":
                                    Toll = true;
                                    break;
                                case "NO":
                                case "NEGATIVE":
                                    Toll = false;
                                    break;
                                default:
                                    recognised = false;
                                    break;
                            }
                            if (recognised)
                            {
                                if (retHelper)
                                    ret.Add("toll", Toll);
                            }

                            // The exit number is stored and added as read, even when it is empty.
                            ExitNum = stmt.fetch("exit_number");
                            
                            if (retHelper)
                                ret.Add("exit_num", ExitNum);
                        }                   

                        // Takes the smallest class over all rows linked to the element. Only a
                        // value above 0 goes into the helper, though RoadClass is set either way.
                        fnd = stmt.DoSQLFormat("SELECT MIN(v.nrn_roadclass) AS roadclass FROM orn_road_class c " +
                            "LEFT JOIN orn_road_class_list v ON c.ROAD_CLASS=v.ROAD_CLASS " +
                            "WHERE c.ROAD_NET_ELEMENT_ID={0}", spat.ObjIds[i]);

                        if (fnd)
                        {
                            RoadClass = stmt.ifetch("roadclass");
                            if (RoadClass > 0)
                            {
                                if (retHelper)
                                    ret.Add("road_class", RoadClass);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; the caller gets the helper and found as they
                // stood when the error happened.
                messLog.Flush("GetRoadNetDataEx() Excp: {0}", e.Message);
            }
            finally
            {
                if (stmt != null)
                {
                    stmt.Close();
                    stmt = null;
                }
            }

            return ret;
        }
    }
}
