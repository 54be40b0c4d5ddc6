-- Template of the world-one tutorial database (GameData.TUTORIAL_DATABASE_NAME): node 1 with its guided steps.
-- Same schema as farmguns_v2.db.sql for the tables a round reads (Enemy is read from the main database).
BEGIN TRANSACTION;

CREATE TABLE GameSettings (coins INTEGER, potions INTEGER, is_sound_on TEXT, is_sfx_on TEXT, is_vibration_on TEXT, mode_2x TEXT, code_shared TEXT, shop_tutorial_finished TEXT, is_world_one_tutorial_completed TEXT);
INSERT INTO GameSettings VALUES (0, 0, 'True', 'True', 'True', 'False', 'False', 'False', 'False');

CREATE TABLE Player (id INTEGER, name TEXT, description TEXT, total_health INTEGER, current_weapon TEXT, primary_weapon_1 TEXT, primary_weapon_2 TEXT, secondary_weapon_1 TEXT, secondary_weapon_2 TEXT, secondary_weapon_3 TEXT);
INSERT INTO Player VALUES (1, 'MainChar', 'The farmer', 150, 'Shotgun', 'Shotgun', 'Sniper', 'Penguin', 'Kamikaze Bee', 'Elephant');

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
  (6, 'Kamikaze Bee', 'False', 'Kamikaze Bee', 'Flies at the enemies and explodes', 8, 0, 40, 45, 50, 55, 60, 65, 70, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":40,"1":42,"2":44,"3":46,"4":48,"5":50,"6":52}', 50, 1, 'False', 0, 1000, '{}'),
  (7, 'Penguin', 'False', 'Penguin', 'Freezes the enemies', 5, 0, 5, 6, 7, 8, 9, 10, 11, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":40,"1":42,"2":44,"3":46,"4":48,"5":50,"6":52}', 50, 1, 'False', 0, 1000, '{}'),
  (8, 'Elephant', 'False', 'Elephant', 'Tramples the enemies', 5, 0, 60, 65, 70, 75, 80, 85, 90, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":50,"1":52,"2":54,"3":56,"4":58,"5":60,"6":62}', 50, 1, 'False', 0, 1500, '{}'),
  (9, 'Drum', 'False', 'Drum', 'Explodes where it is dropped', 0, 0, 50, 55, 60, 65, 70, 75, 80, 500, 1000, 2000, 4000, 8000, 16000, 1, '{"0":40,"1":42,"2":44,"3":46,"4":48,"5":50,"6":52}', 50, 1, 'False', 0, 1200, '{}'),
  (10, 'GrenadeLauncher', 'True', 'Grenade launcher', 'Explodes on impact', 10, 0, 30, 34, 38, 42, 46, 50, 54, 500, 1000, 2000, 4000, 8000, 16000, 0, '{"0":20,"1":22,"2":24,"3":26,"4":28,"5":30,"6":32}', 100, 5, 'True', 4, 5000, '{}'),
  (11, 'Sniper', 'True', 'Sniper rifle', 'Goes through every enemy in line', 20, 0, 40, 45, 50, 55, 60, 65, 70, 500, 1000, 2000, 4000, 8000, 16000, 0, '{"0":20,"1":22,"2":24,"3":26,"4":28,"5":30,"6":32}', 100, 5, 'True', 5, 8000, '{}');

CREATE TABLE Unlocked_Weapon (id INTEGER, name TEXT);
INSERT INTO Unlocked_Weapon VALUES (1, 'Shotgun'), (11, 'Sniper'), (7, 'Penguin'), (6, 'Kamikaze Bee'), (8, 'Elephant');

CREATE TABLE Npc (id INTEGER PRIMARY KEY, name TEXT, subTitle TEXT, level INTEGER, unlocked TEXT, equipped TEXT, cost INTEGER, buy_cost INTEGER, data TEXT);
INSERT INTO Npc VALUES
  (50, 'Chicken', 'Brave hen', 0, 'True', 'True', 3, 1000, '{"level_0":{"health":30,"damage":6,"speed":1.5,"interval":1,"cost":500,"description":"Pecks the enemies"},"level_1":{"health":45,"damage":9,"speed":1.5,"interval":1,"cost":1000,"description":"Pecks the enemies"},"level_2":{"health":60,"damage":12,"speed":1.5,"interval":1,"cost":1500,"description":"Pecks the enemies"},"level_3":{"health":75,"damage":15,"speed":1.5,"interval":1,"cost":2000,"description":"Pecks the enemies"},"level_4":{"health":90,"damage":18,"speed":1.5,"interval":1,"cost":2500,"description":"Pecks the enemies"},"level_5":{"health":105,"damage":21,"speed":1.5,"interval":1,"cost":3000,"description":"Pecks the enemies"},"level_6":{"health":120,"damage":24,"speed":1.5,"interval":1,"cost":3500,"description":"Pecks the enemies"}}'),
  (51, 'Pig', 'Pig with a gun', 0, 'False', 'False', 5, 3000, '{"level_0":{"health":40,"damage":8,"speed":1,"interval":2,"cost":800,"description":"Shoots the enemies"},"level_1":{"health":60,"damage":12,"speed":1,"interval":2,"cost":1600,"description":"Shoots the enemies"},"level_2":{"health":80,"damage":16,"speed":1,"interval":2,"cost":2400,"description":"Shoots the enemies"},"level_3":{"health":100,"damage":20,"speed":1,"interval":2,"cost":3200,"description":"Shoots the enemies"},"level_4":{"health":120,"damage":24,"speed":1,"interval":2,"cost":4000,"description":"Shoots the enemies"},"level_5":{"health":140,"damage":28,"speed":1,"interval":2,"cost":4800,"description":"Shoots the enemies"},"level_6":{"health":160,"damage":32,"speed":1,"interval":2,"cost":5600,"description":"Shoots the enemies"}}');

-- grammar as in farmguns_v2.db.sql; tutorials: 1 first enemy, 5 and 2 the Penguin give-away, 6 the coin pouch
CREATE TABLE LevelData (node_id INTEGER, data TEXT);
INSERT INTO LevelData VALUES (1, '1,-3|2,1_1,-2|7|3,2_1,-5,1>40_2>40,-3|2,1>40_1>40_2>40,-4,1>80_2>80_1>80');

CREATE TABLE Node (id INTEGER PRIMARY KEY, title TEXT, description TEXT, level TEXT, icon TEXT, locked TEXT, cleared TEXT, starRating INTEGER, playCount INTEGER,
  health_on_replay INTEGER, round_end_data TEXT DEFAULT '75:150,40:100,1:50');
INSERT INTO Node (id, title, description, level, icon, locked, cleared, starRating, playCount, health_on_replay)
  VALUES (1, 'The farm', 'They are coming', '1', '', 'False', 'False', 0, 0, 30);

CREATE TABLE Tutorial (id INTEGER PRIMARY KEY, step INTEGER, description TEXT, completed TEXT);
INSERT INTO Tutorial VALUES (1, 1, 'Tap the enemy', 'False'), (2, 2, 'Drag the weapon onto the field', 'False'), (5, 5, 'Tap the give-away', 'False'),
  (6, 6, 'Tap the coin pouch', 'False');

COMMIT;
