-- Sample data for the examples: two devices of known types.
INSERT INTO asset (uid, type) VALUES ('DET-12', 'Detection'), ('CAM-7', 'Camera') ON CONFLICT DO NOTHING;
