-- The database of the back end: created by db/start.sh.

-- The devices of the status map: type is an AssetType name, e.g. 'Detection'.
CREATE TABLE IF NOT EXISTS asset (
    uid text PRIMARY KEY,
    type text NOT NULL
);

-- The road network: an arc runs from its start node through its geometry points, in sequence
-- order, to its end node; length in metres.
CREATE TABLE IF NOT EXISTS node (
    id bigint PRIMARY KEY,
    latitude double precision NOT NULL,
    longitude double precision NOT NULL
);

CREATE TABLE IF NOT EXISTS arc (
    code bigint PRIMARY KEY,
    start_node bigint NOT NULL REFERENCES node,
    end_node bigint NOT NULL REFERENCES node,
    length real NOT NULL
);

CREATE TABLE IF NOT EXISTS arc_geometry (
    arc_code bigint NOT NULL REFERENCES arc,
    sequence int NOT NULL,
    latitude double precision NOT NULL,
    longitude double precision NOT NULL,
    PRIMARY KEY (arc_code, sequence)
);

-- One measurement an arc and time: travel time in seconds, speed in km/h.
CREATE TABLE IF NOT EXISTS measurement (
    id bigserial PRIMARY KEY,
    id_arc bigint NOT NULL,
    time timestamp NOT NULL,
    travel_time real NOT NULL,
    speed real NOT NULL
);
