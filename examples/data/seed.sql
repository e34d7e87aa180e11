-- Sample data for the examples: two devices of known types.
INSERT INTO asset (uid, type) VALUES ('DET-12', 'Detection'), ('CAM-7', 'Camera') ON CONFLICT DO NOTHING;

-- A small network: arc 101 runs east from node 1 to node 2, arc 102 north from node 2 through a
-- bend to node 3.
INSERT INTO node (id, latitude, longitude) VALUES
    (1, 45.4600, 9.1800), (2, 45.4600, 9.1900), (3, 45.4700, 9.1900) ON CONFLICT DO NOTHING;
INSERT INTO arc (code, start_node, end_node, length) VALUES
    (101, 1, 2, 780), (102, 2, 3, 1115) ON CONFLICT DO NOTHING;
INSERT INTO arc_geometry (arc_code, sequence, latitude, longitude) VALUES
    (102, 1, 45.4650, 9.1910) ON CONFLICT DO NOTHING;
