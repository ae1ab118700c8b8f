-- Stand-in for SQL Server: the road-network tables that SpatialHelper queries, MyDistance, and a
-- few sample roads in Toronto. Each road element is a straight segment between two end points.
CREATE TABLE orn_road_net_element (
    fmf_object_id bigint PRIMARY KEY,
    from_lon double precision NOT NULL,
    from_lat double precision NOT NULL,
    to_lon double precision NOT NULL,
    to_lat double precision NOT NULL,
    direction_of_traffic_flow text,
    toll_road_ind text,
    exit_number text
);

CREATE TABLE orn_address_info (
    event_id int PRIMARY KEY,
    road_net_element_id bigint NOT NULL REFERENCES orn_road_net_element,
    house_number_structure text,
    first_house_number int,
    last_house_number int,
    full_street_name text,
    standard_municipality text
);

CREATE TABLE orn_road_class_list (
    road_class text PRIMARY KEY,
    nrn_roadclass int
);

CREATE TABLE orn_road_class (
    road_net_element_id bigint NOT NULL REFERENCES orn_road_net_element,
    road_class text REFERENCES orn_road_class_list
);

-- The road elements within radius of the point (lon, lat), nearest first, by the distance from the
-- point to each element's segment.
CREATE FUNCTION MyDistance(lon double precision, lat double precision, radius double precision)
RETURNS TABLE (object_id bigint, distance double precision) AS $$
    SELECT e.fmf_object_id, d.dist
    FROM orn_road_net_element e,
        LATERAL (SELECT greatest(0, least(1, ((lon - e.from_lon) * (e.to_lon - e.from_lon) + (lat - e.from_lat) * (e.to_lat - e.from_lat))
            / nullif((e.to_lon - e.from_lon) ^ 2 + (e.to_lat - e.from_lat) ^ 2, 0))) AS t) p,
        LATERAL (SELECT sqrt((lon - e.from_lon - p.t * (e.to_lon - e.from_lon)) ^ 2
            + (lat - e.from_lat - p.t * (e.to_lat - e.from_lat)) ^ 2) AS dist) d
    WHERE d.dist <= radius
    ORDER BY d.dist
$$ LANGUAGE sql STABLE;

INSERT INTO orn_road_net_element VALUES
    (101, -79.4000, 43.6500, -79.3900, 43.6500, 'Positive', 'Yes', '12A'),
    (102, -79.3800, 43.6400, -79.3800, 43.6600, 'Both', 'No', NULL),
    (103, -79.3950, 43.6515, -79.3940, 43.6515, 'Negative', 'No', NULL);

INSERT INTO orn_address_info VALUES
    (1, 101, 'Even', 100, 200, 'KING ST W', 'TORONTO'),
    (2, 102, 'None', 0, 0, 'YONGE ST', 'TORONTO'),
    (3, 103, 'None', 0, 0, '', 'TORONTO');

INSERT INTO orn_road_class_list VALUES ('Arterial', 3), ('Local', 5);

INSERT INTO orn_road_class VALUES (101, 'Arterial'), (101, 'Local'), (102, 'Local');
