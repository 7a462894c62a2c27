CREATE TABLE Attachment (
    ID CHAR(36) NOT NULL PRIMARY KEY,
    ConnectionID CHAR(36) NOT NULL,
    Data LONGTEXT NOT NULL,
    ModifiedDateTime DATETIME,
    ModifiedBy VARCHAR(255),
    AttachmentData LONGBLOB,
    DataSize INT,
    Flags INT,
    GroupName VARCHAR(255),
    SecurityGroup CHAR(36),
    IsPrivate BOOLEAN NOT NULL DEFAULT 0,
    HistoryID CHAR(36),
    PrivateSubType VARCHAR(255)
);
