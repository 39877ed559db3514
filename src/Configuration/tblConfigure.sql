-- The settings table that CalrevelDbSystemSettingRepository reads.
CREATE TABLE tblConfigure (
    Configure_strName VARCHAR(100) NOT NULL,
    Configure_strValue VARCHAR(1000) NULL
);
