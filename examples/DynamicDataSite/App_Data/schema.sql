CREATE TABLE Category (
  Id INTEGER NOT NULL PRIMARY KEY,
  Name TEXT NOT NULL,
  Locked INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE Product (
  Id INTEGER NOT NULL PRIMARY KEY,
  Name TEXT NOT NULL,
  Description TEXT,
  Price NUMERIC NOT NULL,
  CategoryId INTEGER NOT NULL REFERENCES Category (Id)
);
-- The table of Mono's SQLite membership provider.
CREATE TABLE Users (
  pId CHAR(36) NOT NULL PRIMARY KEY,
  Username TEXT NOT NULL,
  ApplicationName TEXT NOT NULL,
  Email TEXT,
  Comment TEXT,
  Password TEXT NOT NULL,
  PasswordQuestion TEXT,
  PasswordAnswer TEXT,
  IsApproved BOOLEAN,
  LastActivityDate DATETIME,
  LastLoginDate DATETIME,
  LastPasswordChangedDate DATETIME,
  CreationDate DATETIME,
  IsLockedOut BOOLEAN,
  LastLockedOutDate DATETIME,
  FailedPasswordAttemptCount INTEGER,
  FailedPasswordAttemptWindowStart DATETIME,
  FailedPasswordAnswerAttemptCount INTEGER,
  FailedPasswordAnswerAttemptWindowStart DATETIME
);
