-- The game database as a script; the build (Database.targets) runs it through sqlite3 into game.db.
-- Storage classes follow how the scripts read rows: (int) INTEGER, (string) TEXT, float.Parse REAL.

CREATE TABLE db_skill (skill_id INTEGER PRIMARY KEY, codename TEXT, cooldown REAL, skill_type TEXT, mp_cost INTEGER,
  extra_status TEXT, extra_status_timeout REAL, extra_status_trigger_time REAL);
INSERT INTO db_skill VALUES
 (1, 'HEAL',           20, 'active',  30, '---',            0,  0),
 (2, 'BASH',           15, 'active',  20, 'STUN',           2, -1),
 (3, 'DIMENSION',      30, 'active',  50, '---',            0,  0),
 (4, 'SHIELD',         25, 'active',  30, 'SHIELD',        10, -1),
 (5, 'CRITICAL_WOUND', 20, 'active',  25, 'CRITICAL_WOUND', 10, -1),
 (6, 'DEMON_BITE',     20, 'active',  30, 'BLEEDING',       3,  1),
 (7, 'VANISH',         60, 'active',   0, '---',            0,  0),
 (8, 'FLARE',          20, 'active',   0, '---',            0,  0),
 (9, 'LUCKY_STAR',      0, 'passive',  0, 'LUCKY_STAR',    -1, -1);

CREATE TABLE db_character (character_id INTEGER PRIMARY KEY, name TEXT, prefab_code TEXT, attack_type TEXT,
  level_max INTEGER, hp INTEGER, power INTEGER, attack_speed REAL, critical_dmg INTEGER, skill_id INTEGER,
  unlock_world INTEGER, unlock_stage INTEGER, cost_type TEXT, cost_amount INTEGER);
INSERT INTO db_character VALUES
 (1, 'Knight',   'Hero001', 'melee', 5, 100, 10, 1.0, 30, 2, 0, 0, 'ml',   0),
 (2, 'Archer',   'Hero002', 'range', 5,  80, 12, 1.2, 50, 5, 1, 0, 'rg',  10),
 (3, 'Mage',     'Hero003', 'magic', 5,  70, 14, 0.8, 40, 1, 1, 1, 'mg', 100),
 (4, 'Guardian', 'Hero004', 'melee', 5, 150,  8, 0.8, 20, 4, 2, 1, 'ml', 200);

-- Stat bonus gained on reaching a level.
CREATE TABLE db_stat (level INTEGER PRIMARY KEY, hp INTEGER, power INTEGER);
INSERT INTO db_stat VALUES (1, 0, 0), (2, 20, 2), (3, 25, 3), (4, 30, 4), (5, 40, 5);

-- prefab_code gives Resources "Monster/<code>"; NULL falls back to "Monster/Mob" + 3-digit id.
-- 9 is a group of three members (Mob009); 61 is the final boss (its prefab carries LastBoss), 71 the tower boss.
CREATE TABLE db_monster (monster_id INTEGER PRIMARY KEY, prefab_code TEXT, level INTEGER, hp INTEGER, power INTEGER,
  attack_min INTEGER, attack_max INTEGER, critical_chance INTEGER, critical_dmg INTEGER, attack_speed REAL,
  ml_min INTEGER, ml_max INTEGER, rg_min INTEGER, rg_max INTEGER, mg_min INTEGER, mg_max INTEGER,
  equipment_id INTEGER, equipment_chance REAL, skill_id INTEGER, skill_delay REAL);
INSERT INTO db_monster VALUES
 ( 1, 'Mob001',  1,   40,  1,  2,  4,  0, 50, 0.5,   5,  10,   5,  10,   5,  10, 1, 100, 8, 30),
 ( 2, 'Mob002',  2,   60,  1,  2,  5,  0, 50, 0.5,   5,  10,   5,  10,   5,  10, 2,  50, 8, 30),
 ( 3, 'Mob003',  3,  200,  3,  4,  8,  5, 50, 0.6,  10,  20,  10,  20,  10,  20, 3,  30, 4, 15),
 ( 4, 'Mob004',  4,  350,  4,  5, 10,  5, 50, 0.7,  10,  20,  10,  20,  10,  20, 4,  20, 2, 15),
 ( 5, 'Mob005',  5,  500,  5,  6, 12,  5, 50, 0.7,  15,  30,  15,  30,  15,  30, 5,  20, 6, 20),
 ( 6, 'Mob006',  6,  800,  6,  8, 14, 10, 50, 0.8,  15,  30,  15,  30,  15,  30, 6,  10, 3, 20),
 ( 7, 'Mob007',  7, 1000,  7, 10, 16, 10, 50, 0.8,  20,  40,  20,  40,  20,  40, 2,  20, 5, 15),
 ( 8, NULL,      8, 1200,  8, 10, 18, 10, 50, 0.8,  20,  40,  20,  40,  20,  40, 3,  20, 1, 15),
 ( 9, 'Mob009',  3,  300,  3,  3,  6,  5, 50, 0.6,  10,  20,  10,  20,  10,  20, 4,  30, 4, 15),
 (61, 'Mob061', 20, 5000, 10, 12, 20, 10, 80, 0.8, 100, 200, 100, 200, 100, 200, 0,   0, 3, 20),
 (71, 'Mob071', 25, 8000, 12, 14, 24, 10, 80, 0.8, 100, 200, 100, 200, 100, 200, 6, 100, 8, 12);

-- One monster id per wave, separated by '|'.
CREATE TABLE db_mission (mission_id INTEGER PRIMARY KEY, world INTEGER, stage INTEGER, monster_ids TEXT, hp_multiplier REAL);
INSERT INTO db_mission VALUES
 ( 1, 1, 1, '1|2', 1.0), ( 2, 1, 2, '2|3', 1.0), ( 3, 1, 3, '3|9', 1.0),
 ( 4, 2, 1, '4|5', 1.0), ( 5, 2, 2, '5|3', 1.2), ( 6, 2, 3, '6', 1.0),
 ( 7, 3, 1, '5|6', 1.2), ( 8, 3, 2, '7', 1.0), ( 9, 3, 3, '7|8', 1.0),
 (10, 4, 1, '6|7', 1.5), (11, 4, 2, '8', 1.5), (12, 4, 3, '7|8', 2.0), (13, 4, 4, '61', 1.0),
 (14, 5, 1, '6|7|8', 2.0), (15, 5, 2, '8|8', 2.5), (16, 5, 3, '71', 1.0);

-- equipment_id is the item id (ItemIndex.MELEE_SOUL = 1 .. BONUS_POINT_X2 = 6); skill_id 0 = no skill.
CREATE TABLE db_equipment (equipment_id INTEGER PRIMARY KEY, name TEXT, description TEXT, hp INTEGER, power INTEGER,
  critical_chance INTEGER, critical_dmg INTEGER, attack_speed REAL, skill_id INTEGER, sell INTEGER, sell_type TEXT);
INSERT INTO db_equipment VALUES
 (1, 'Melee Soul',     'A warrior''s soul. HP +10.',           10, 0,  0,  0, 0.0, 0,  10, 'ml'),
 (2, 'Range Soul',     'A hunter''s soul. Power +2.',           0, 2,  0,  0, 0.0, 0,  15, 'rg'),
 (3, 'Magic Soul',     'A sage''s soul. Sharper criticals.',    0, 0,  5, 10, 0.0, 0,  20, 'mg'),
 (4, 'Swift Boots',    'Light boots. Attack speed +0.2.',       0, 0,  0,  0, 0.2, 0,  30, 'ml'),
 (5, 'Lucky Clover',   'Lucky Star: item drops twice as often.', 0, 1,  0,  0, 0.0, 9,  50, 'rg'),
 (6, 'Bonus Point x2', 'HP +20, power +3.',                    20, 3,  0,  0, 0.1, 0, 100, 'mg');

CREATE TABLE db_card (id INTEGER PRIMARY KEY, enable INTEGER);
INSERT INTO db_card VALUES (1, 0), (2, 1), (3, 0);

-- story_id: BSB/AEB + world(2) + stage(2) + '00', AEW/AGO + world(2) + stage(2) + wave(2) + '00'; pages split by '|'.
CREATE TABLE db_story (story_id TEXT PRIMARY KEY, title TEXT, text TEXT);
INSERT INTO db_story VALUES
 ('BSB010100',   'The Journey Begins', 'Monsters gather at the village gate.|Knight: I will drive them back!'),
 ('AEW01010100', 'More Coming',        'The first one falls, but another creeps closer.'),
 ('AEB010100',   'Gate Cleared',       'The village is safe for now.|An archer watches from the hill.'),
 ('AGO01010100', 'Retreat',            'Too many of them. Fall back and heal.'),
 ('AGO04040100', 'The Last Light',     'The demon lord mends its wounds and fades into the dark.|This is not over.');
