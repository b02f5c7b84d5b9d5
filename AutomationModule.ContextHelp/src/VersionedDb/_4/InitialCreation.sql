-- Version 4 of the AutomationModule database: the tables of the entity models, and the version.
CREATE TABLE IF NOT EXISTS ImportedScripts (
    Id INTEGER NOT NULL CONSTRAINT PK_ImportedScripts PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    FileName TEXT,
    Version TEXT,
    CompatibilityVersion TEXT,
    ScriptGuid TEXT,
    Content BLOB,
    CreatedBy TEXT,
    Enabled INTEGER NOT NULL,
    Hash TEXT,
    Description TEXT,
    LastRun DATETIME NOT NULL,
    SourceLink TEXT,
    ImportDate DATETIME NOT NULL
);

-- A script file is imported once.
CREATE TRIGGER IF NOT EXISTS ImportedScripts_FileName BEFORE INSERT ON ImportedScripts
WHEN EXISTS (SELECT 1 FROM ImportedScripts WHERE FileName = NEW.FileName)
BEGIN
    SELECT RAISE(ABORT, 'PK_ImportedScripts: the script file is already imported');
END;

CREATE TABLE IF NOT EXISTS ImportedScriptSettings (
    Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    CloseWindowWhenFinished INTEGER NOT NULL,
    ScriptPriority INTEGER NULL,
    ImportedScriptId INTEGER NOT NULL REFERENCES ImportedScripts (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS ParameterSchemas (
    Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    ImportedScriptId INTEGER NOT NULL REFERENCES ImportedScripts (Id) ON DELETE CASCADE,
    Name TEXT,
    Content TEXT
);

CREATE TABLE IF NOT EXISTS Profiles (
    Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    ImportedScriptId INTEGER NOT NULL REFERENCES ImportedScripts (Id) ON DELETE CASCADE,
    Name TEXT,
    Content TEXT,
    IsDefault INTEGER NOT NULL,
    IsFavorite INTEGER NOT NULL,
    LastSelectionDate DATETIME NULL,
    ProfileId UNIQUEIDENTIFIER NULL
);

CREATE TABLE IF NOT EXISTS DatabaseVersions (
    Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    Version INTEGER NOT NULL,
    Name TEXT
);

INSERT INTO DatabaseVersions (Version, Name) VALUES (4, 'V4');
