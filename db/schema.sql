-- The database of the back end: created by db/start.sh.

-- The devices of the status map: type is an AssetType name, e.g. 'Detection'.
CREATE TABLE IF NOT EXISTS asset (
    uid text PRIMARY KEY,
    type text NOT NULL
);
