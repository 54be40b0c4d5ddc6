-- Template of the game's database (GameData.DATABASE_NAME): schema and starting rows.
BEGIN TRANSACTION;

CREATE TABLE GameSettings (coins INTEGER, potions INTEGER, is_sound_on TEXT, is_sfx_on TEXT, is_vibration_on TEXT, mode_2x TEXT, code_shared TEXT, shop_tutorial_finished TEXT, is_world_one_tutorial_completed TEXT);
INSERT INTO GameSettings VALUES (2000, 3, 'True', 'True', 'True', 'False', 'False', 'False', 'False');

CREATE TABLE Player (id INTEGER, name TEXT, description TEXT, total_health INTEGER, current_weapon TEXT, primary_weapon_1 TEXT, primary_weapon_2 TEXT, secondary_weapon_1 TEXT, secondary_weapon_2 TEXT, secondary_weapon_3 TEXT);
INSERT INTO Player VALUES (1, 'MainChar', 'The farmer', 100, 'Shotgun', 'Shotgun', NULL, 'Penguin', 'Kamikaze Bee', NULL);

CREATE TABLE BonusData (last_login TEXT, consecutive_days INTEGER, next_notification TEXT, notification_seconds INTEGER);
INSERT INTO BonusData VALUES (NULL, 0, NULL, 10800);

CREATE TABLE Weapons (id INTEGER PRIMARY KEY, name TEXT, is_primary TEXT, subTitle TEXT, description TEXT, counts INTEGER, currentLevel INTEGER,
  damage_level_0 REAL, damage_level_1 REAL, damage_level_2 REAL, damage_level_3 REAL, damage_level_4 REAL, damage_level_5 REAL, damage_level_6 REAL,
  upgrade_level_1 INTEGER, upgrade_level_2 INTEGER, upgrade_level_3 INTEGER, upgrade_level_4 INTEGER, upgrade_level_5 INTEGER, upgrade_level_6 INTEGER,
  spawn_time REAL, cost_per_weapon TEXT, max_weapon INTEGER, buy_multiplier INTEGER, has_quiver TEXT, quiver_max INTEGER, buy_cost INTEGER, extra TEXT);
INSERT INTO Weapons VALUES
  (1, 'Shotgun', 'True', 'Pump action', 'Five pellets a shot, never runs out', 9999, 0, 8, 10, 12, 14, 16, 18, 20, 300, 600, 1200, 2400, 4800, 9600, 0, '{}', 9999, 0, 'True', 6, 0,
   '{"secondary_weapon":{"current_level":"0","prices":"200,400,800","data":{"0":0,"1":2,"2":4,"3":6}}}'),
  (2, 'Handgun', 'True', 'Pistol', 'Quick and handy', 30, 0, 12, 14, 16, 18, 20, 22, 24, 200, 400, 800, 1600, 3200, 6400, 0, '{"0":4,"1":4,"2":5,"3":5,"4":6,"5":6,"6":7}', 200, 10, 'True', 8, 500, '{}'),
  (3, 'Mp5', 'True', 'Submachine gun', 'Two bullets a shot', 60, 0, 8, 9, 10, 11, 12, 13, 14, 300, 600, 1200, 2400, 4800, 9600, 0, '{"0":3,"1":3,"2":4,"3":4,"4":5,"5":5,"6":6}', 300, 20, 'True', 20, 1500, '{}'),
  (4, 'Moltov', 'False', 'Molotov', 'Sets the ground on fire', 0, 0, 40, 45, 50, 55, 60, 65, 70, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":30,"1":32,"2":34,"3":36,"4":38,"5":40,"6":42}', 50, 1, 'False', 0, 800, '{"slow_damage":{"steps":10}}'),
  (5, 'M29', 'True', 'Revolver', 'Heavy bullets', 40, 0, 25, 28, 31, 34, 37, 40, 43, 400, 800, 1600, 3200, 6400, 12800, 0, '{"0":6,"1":6,"2":7,"3":7,"4":8,"5":8,"6":9}', 200, 10, 'True', 6, 3000, '{}'),
  (6, 'Kamikaze Bee', 'False', 'Kamikaze Bee', 'Flies at the enemies and explodes', 3, 0, 40, 45, 50, 55, 60, 65, 70, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":40,"1":42,"2":44,"3":46,"4":48,"5":50,"6":52}', 50, 1, 'False', 0, 1000, '{}'),
  (7, 'Penguin', 'False', 'Penguin', 'Freezes the enemies', 3, 0, 5, 6, 7, 8, 9, 10, 11, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":40,"1":42,"2":44,"3":46,"4":48,"5":50,"6":52}', 50, 1, 'False', 0, 1000, '{}'),
  (8, 'Elephant', 'False', 'Elephant', 'Tramples the enemies', 0, 0, 60, 65, 70, 75, 80, 85, 90, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":50,"1":52,"2":54,"3":56,"4":58,"5":60,"6":62}', 50, 1, 'False', 0, 1500, '{}'),
  (9, 'Drum', 'False', 'Drum', 'Explodes where it is dropped', 0, 0, 50, 55, 60, 65, 70, 75, 80, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":40,"1":42,"2":44,"3":46,"4":48,"5":50,"6":52}', 50, 1, 'False', 0, 1200, '{}'),
  (10, 'GrenadeLauncher', 'True', 'Grenade launcher', 'Explodes on impact', 10, 0, 30, 34, 38, 42, 46, 50, 54, 500, 1000, 2000, 4000, 8000, 16000, 0, '{"0":20,"1":22,"2":24,"3":26,"4":28,"5":30,"6":32}', 100, 5, 'True', 4, 5000, '{}'),
  (11, 'Sniper', 'True', 'Sniper rifle', 'Goes through every enemy in line', 10, 0, 40, 45, 50, 55, 60, 65, 70, 500, 1000, 2000, 4000, 8000, 16000, 0, '{"0":20,"1":22,"2":24,"3":26,"4":28,"5":30,"6":32}', 100, 5, 'True', 5, 8000, '{}');

CREATE TABLE Unlocked_Weapon (id INTEGER, name TEXT);
INSERT INTO Unlocked_Weapon VALUES (1, 'Shotgun'), (7, 'Penguin'), (6, 'Kamikaze Bee');

CREATE TABLE Npc (id INTEGER PRIMARY KEY, name TEXT, subTitle TEXT, level INTEGER, unlocked TEXT, equipped TEXT, cost INTEGER, buy_cost INTEGER, data TEXT);
INSERT INTO Npc VALUES
  (50, 'Chicken', 'Brave hen', 0, 'True', 'True', 3, 1000, '{"level_0":{"health":30,"damage":6,"speed":1.5,"interval":1,"cost":500,"description":"Pecks the enemies"},"level_1":{"health":45,"damage":9,"speed":1.5,"interval":1,"cost":1000,"description":"Pecks the enemies"},"level_2":{"health":60,"damage":12,"speed":1.5,"interval":1,"cost":1500,"description":"Pecks the enemies"},"level_3":{"health":75,"damage":15,"speed":1.5,"interval":1,"cost":2000,"description":"Pecks the enemies"},"level_4":{"health":90,"damage":18,"speed":1.5,"interval":1,"cost":2500,"description":"Pecks the enemies"},"level_5":{"health":105,"damage":21,"speed":1.5,"interval":1,"cost":3000,"description":"Pecks the enemies"},"level_6":{"health":120,"damage":24,"speed":1.5,"interval":1,"cost":3500,"description":"Pecks the enemies"}}'),
  (51, 'Pig', 'Pig with a gun', 0, 'False', 'False', 5, 3000, '{"level_0":{"health":40,"damage":8,"speed":1,"interval":2,"cost":800,"description":"Shoots the enemies"},"level_1":{"health":60,"damage":12,"speed":1,"interval":2,"cost":1600,"description":"Shoots the enemies"},"level_2":{"health":80,"damage":16,"speed":1,"interval":2,"cost":2400,"description":"Shoots the enemies"},"level_3":{"health":100,"damage":20,"speed":1,"interval":2,"cost":3200,"description":"Shoots the enemies"},"level_4":{"health":120,"damage":24,"speed":1,"interval":2,"cost":4000,"description":"Shoots the enemies"},"level_5":{"health":140,"damage":28,"speed":1,"interval":2,"cost":4800,"description":"Shoots the enemies"},"level_6":{"health":160,"damage":32,"speed":1,"interval":2,"cost":5600,"description":"Shoots the enemies"}}');

-- Name: the pool object of EnemyManager; ids 8 and 13 are bosses, 10 is left out (EnemyManager counts it twice)
CREATE TABLE Enemy (id INTEGER PRIMARY KEY, Name TEXT, Health REAL, CanFly TEXT, Speed REAL, Interval REAL, Damage INTEGER, StopAt REAL, CanShoot TEXT, coins INTEGER, elixier_points INTEGER);
INSERT INTO Enemy VALUES
  (1, 'Walker', 20, 'False', 1.5, 1.5, 5, -4, 'False', 10, 1),
  (2, 'Minion', 15, 'False', 2, 1, 3, -4, 'False', 8, 1),
  (3, 'HarrySmall', 30, 'False', 1.2, 1.5, 6, -4, 'False', 12, 1),
  (4, 'Gunner', 25, 'False', 1.2, 2, 4, 3, 'True', 15, 2),
  (5, 'FlyChar', 15, 'True', 1.5, 2, 4, 2, 'True', 15, 2),
  (6, 'LarvaRider', 40, 'False', 1.5, 1.5, 8, -4, 'False', 20, 2),
  (7, 'FlyBomb', 10, 'True', 2, 1, 10, -4, 'False', 12, 1),
  (8, 'FloatingBoss', 200, 'True', 0.8, 2, 15, 3, 'True', 100, 5),
  (9, 'Boxi', 35, 'False', 1.2, 1.5, 6, -4, 'False', 18, 2),
  (11, 'DrillerCar', 40, 'False', 1.5, 1.5, 8, -4, 'False', 20, 2),
  (12, 'ShieldedDrillerCar', 40, 'False', 1.2, 1.5, 8, -4, 'False', 10, 2),
  (13, 'OctopusBoss', 300, 'False', 0.8, 2, 3, 3, 'True', 150, 5),
  (14, 'RopeShooter', 30, 'False', 1.2, 2, 5, 3, 'True', 18, 2);

-- data: elements one a second, comma separated; parts of an element spawn together, joined by '_'.
-- enemy: id[>extraHealth[>version]][|giveAwayId|count] (with a give-away write id>0|...); 0 nothing;
-- -1 wait until all are dead; -2|giveAwayId|count[>extraTime] a give-away (-1 Health, -2 Potions, -3 Coin, weapon id, NPC id);
-- -3|seconds wait; -4 final wave; -5 coin pouch
CREATE TABLE LevelData (node_id INTEGER, data TEXT);
INSERT INTO LevelData VALUES
  (1, '1,-3|2,1_1'), (2, '1,2,-2|2|20,1_2,-1,3'), (3, '2,1_1,-5,-2|-3|50,-3|2,1_2_3'), (4, '1,4,-2|51|1,1_2,-1,4_1'),
  (5, '3,5,-2|-1|1,1_5,-1,2_2_3'), (6, '1>0|-2|2,6,-3|2,6>0>2,-1,1_2_6'), (7, '7,1_2,-2|-2|2,7_7,-4,1_1_7'), (8, '1_2,-1,-4,8'),
  (9, '3_4,-2|4|2,1_5,-1,6_7'), (10, '2_2_2,-5,4_5,-1,3_3'), (11, '1>10_2>10,-2|8|2,6,-1,7_7_1'), (12, '4_4,5,-3|2,1_2_3_6'),
  (13, '6_6,-2|9|2,1_5,-1,2_7'), (14, '3_4_5,-5,1_1_1,-1,6_7'), (15, '1_2_3,-2|3|30,4_5,-4,6_6_7'), (16, '1_2,4,-1,-4,13'),
  (17, '9,1_2,-3|2,9_9'), (18, '11,1_9,-1,11_2'), (19, '12,1_2,-2|5|20,12_9'), (20, '14,1_4,-1,14_5'),
  (21, '9_11,-5,12_14'), (22, '1_9_11,-2|-1|1,3_14,-1,12_12'), (23, '6_9,7_14,-1,11_11_2'), (24, '1_2_9,-1,-4,8'),
  (25, '12_14,-2|10|5,9_11'), (26, '4_14,5_9,-1,6_11_12'), (27, '9_9_9,-5,14_14'), (28, '11_12,-2|-2|3,3_6_7'),
  (29, '1_9_14,-1,4_5_11'), (30, '12_12,9_14,-4,6_7_11'), (31, '2_3_9,-2|11|5,4_14,-1,11_12'), (32, '9_11_14,-1,-4,13'),
  (33, '1>20_9>20,-3|2,11>20_14>20'), (34, '4>20_5>20,-5,12>20_6>20'), (35, '2_3_7,-2|-1|1,9_11_14'), (36, '6>30_12>30,-1,4_14_5'),
  (37, '1_2_3_9,-2|4|3,11_12'), (38, '7_7_5,-1,14_4_9'), (39, '9>30_11>30,-5,12_6_3'), (40, '1_4_9_14,-1,-4,8>100'),
  (41, '2_5_11,-2|-2|3,12_12_6'), (42, '3>40_9>40,-1,14_7_4'), (43, '11_11,12_14,-5,9_6'), (44, '1_2_3_4,-1,5_7_9'),
  (45, '6>40_11>40,-2|9|3,12_14_9'), (46, '4_5_14,-1,9_11_12'), (47, '1>50_9>50_11>50,-4,12_14_6'), (48, '9_11_12_14,-1,-4,13>150');

-- round_end_data: "health:coins" for 3, 2 and 1 stars; icon: "briefcase,enemy icon"
CREATE TABLE Node (id INTEGER PRIMARY KEY, title TEXT, description TEXT, level TEXT, icon TEXT, locked TEXT, cleared TEXT, starRating INTEGER, playCount INTEGER,
  health_on_replay INTEGER, round_end_data TEXT DEFAULT '75:150,40:100,1:50');
INSERT INTO Node (id, title, description, level, icon, locked, cleared, starRating, playCount, health_on_replay)
  WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 48)
  SELECT i, 'Level ' || i, 'Keep them off the farm', CAST(i AS TEXT), '', CASE WHEN i = 1 THEN 'False' ELSE 'True' END, 'False', 0, 0, 30 FROM n;
UPDATE Node SET icon = 'briefcase,' WHERE id IN (4, 19);
UPDATE Node SET icon = ',FloatingBoss' WHERE id IN (8, 24, 40);
UPDATE Node SET icon = ',OctopusBoss' WHERE id IN (16, 32, 48);

CREATE TABLE Tutorial (id INTEGER PRIMARY KEY, step INTEGER, description TEXT, completed TEXT);
INSERT INTO Tutorial VALUES (1, 1, 'Tap the enemy', 'True'), (2, 2, 'Drag the weapon onto the field', 'True'), (5, 5, 'Tap the give-away', 'True'),
  (6, 6, 'Tap the coin pouch', 'True'), (7, 7, 'Pick the next level', 'False'), (8, 8, 'Double your coins', 'False');

-- the last coins row (not a potion) is the 2X mode
CREATE TABLE InAppPurchase (id INTEGER PRIMARY KEY, android TEXT, isPosion TEXT, cost REAL, quantity INTEGER);
INSERT INTO InAppPurchase VALUES
  (1, 'com.mibenix.ragemo.small_coins_pack_1000', 'False', 0.99, 2500),
  (2, 'com.mibenix.ragemo.medium_coins_5000', 'False', 2.99, 7500),
  (3, 'com.mibenix.ragemo.large.coins.pack', 'False', 9.99, 25000),
  (4, 'ultra_pack', 'False', 4.99, 1),
  (5, 'com.mibenix.ragemo.small.milk.pack', 'True', 0.99, 10),
  (6, 'com.mibenix.ragemo.large.medium.pack', 'True', 2.99, 25),
  (7, 'com.mibenix.ragemo.large.milk.pack', 'True', 9.99, 100);

COMMIT;
