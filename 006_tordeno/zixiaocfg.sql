-- Schema and starting rows of the program's SQLite file %APPDATA%\zixiaocfg.db (GlobalManage.dbConfig).
-- The file is built from this script and served by the backend's /getPackage (see README).
-- No login or VIP state is seeded: islogin is empty and user_info is "{}".

CREATE TABLE config (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    name TEXT,
    value TEXT
);

CREATE TABLE video_files (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    filename TEXT,
    time_length TEXT,
    date TEXT,
    size INTEGER,
    size_str TEXT
);

CREATE TABLE watermark_image (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    path TEXT,
    selected INTEGER DEFAULT 0
);

CREATE TABLE watermark_text (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    text TEXT,
    selected INTEGER DEFAULT 0
);

CREATE TABLE push_streams (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    title TEXT,
    url TEXT,
    password TEXT,
    isLocal INTEGER DEFAULT 0,
    helpId INTEGER DEFAULT 0,
    updateDate TEXT
);

CREATE TABLE video_files_format (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    name TEXT,
    suffix TEXT
);

CREATE TABLE video_level (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    title TEXT
);

INSERT INTO video_files_format (id, name, suffix) VALUES (1, 'MP4', '.mp4');

INSERT INTO push_streams (id, title, url, password, isLocal, helpId, updateDate) VALUES (1, '网络推流', '', '', 0, 0, '');
INSERT INTO push_streams (id, title, url, password, isLocal, helpId, updateDate) VALUES (2, '本地推流', '', '', 1, 0, '');

INSERT INTO video_level (id, title) VALUES (1, '低');
INSERT INTO video_level (id, title) VALUES (2, '正常');
INSERT INTO video_level (id, title) VALUES (3, '高');

INSERT INTO config (name, value) VALUES ('username', '');
INSERT INTO config (name, value) VALUES ('password', '');
INSERT INTO config (name, value) VALUES ('user_title', '');
INSERT INTO config (name, value) VALUES ('Folder', '');
INSERT INTO config (name, value) VALUES ('Language', '');
INSERT INTO config (name, value) VALUES ('login_time', '');
INSERT INTO config (name, value) VALUES ('islogin', '');
INSERT INTO config (name, value) VALUES ('user_info', '{}');
INSERT INTO config (name, value) VALUES ('update_login_time', '');
INSERT INTO config (name, value) VALUES ('loginPwd', '');
INSERT INTO config (name, value) VALUES ('newVersionFile', '');
INSERT INTO config (name, value) VALUES ('lastBuyRemindTime', '');
INSERT INTO config (name, value) VALUES ('IsExit', 'False');
INSERT INTO config (name, value) VALUES ('IsPrompt', 'False');
INSERT INTO config (name, value) VALUES ('show_floating_ball', 'False');
INSERT INTO config (name, value) VALUES ('record_show_toolbar', 'False');
INSERT INTO config (name, value) VALUES ('show_region_record_box', 'False');
INSERT INTO config (name, value) VALUES ('push_flow_save_file', 'False');
INSERT INTO config (name, value) VALUES ('record_cursor', 'False');
INSERT INTO config (name, value) VALUES ('video_files_format', '1');
INSERT INTO config (name, value) VALUES ('video_level', '1');
INSERT INTO config (name, value) VALUES ('NginxFolder', '');
