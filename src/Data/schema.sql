-- The tables that obriLix reads and writes. Networks, projects, users and companies belong to the
-- web application: it adds their rows, and nothing here creates them.
CREATE TABLE IF NOT EXISTS companies (
    id INTEGER PRIMARY KEY,
    network_id INTEGER NOT NULL,
    name TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS projects (
    id INTEGER PRIMARY KEY,
    network_id INTEGER NOT NULL,
    name TEXT NOT NULL,
    short_name TEXT
);

CREATE TABLE IF NOT EXISTS users (
    id INTEGER PRIMARY KEY,
    username TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS events (
    id INTEGER PRIMARY KEY,
    project_id INTEGER REFERENCES projects (id),
    title TEXT,
    description TEXT,
    when_from DATETIME NOT NULL,
    when_to DATETIME NOT NULL,
    created DATETIME NOT NULL,
    updated DATETIME,
    deleted DATETIME
);

CREATE TABLE IF NOT EXISTS event_users (
    event_id INTEGER NOT NULL REFERENCES events (id),
    user_id INTEGER NOT NULL REFERENCES users (id),
    PRIMARY KEY (event_id, user_id)
);

CREATE TABLE IF NOT EXISTS library_folders (
    id INTEGER PRIMARY KEY,
    network_id INTEGER NOT NULL,
    project_id INTEGER NOT NULL REFERENCES projects (id),
    parent_folder_id INTEGER REFERENCES library_folders (id),
    name TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS library_files (
    id INTEGER PRIMARY KEY,
    network_id INTEGER NOT NULL,
    project_id INTEGER NOT NULL REFERENCES projects (id),
    folder_id INTEGER NOT NULL REFERENCES library_folders (id),
    name TEXT NOT NULL,
    extension TEXT NOT NULL,
    length INTEGER NOT NULL,
    UNIQUE (folder_id, name)
);
