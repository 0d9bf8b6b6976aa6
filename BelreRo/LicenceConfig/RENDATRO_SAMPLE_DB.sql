-- Sample database of the weighing system: the tables that BelreRo reads, with a few rows.
-- Statements are separated by GO lines (DatabaseFix.readAndRunSql).
CREATE TABLE dbo.ew1_towary (
    id bigint NOT NULL PRIMARY KEY,
    skod nvarchar(50) NOT NULL,
    nazwa nvarchar(200) NOT NULL,
    jedn nvarchar(10) NULL,
    min float NULL,
    max float NULL,
    masa_jednostkowa float NULL
)
GO
CREATE TABLE dbo.ew_zlecenia (
    id bigint NOT NULL PRIMARY KEY,
    id_towar_bazowy bigint NOT NULL
)
GO
CREATE TABLE dbo.ew_zlecenia_pod (
    id bigint NOT NULL PRIMARY KEY,
    symbol nvarchar(50) NOT NULL
)
GO
CREATE TABLE dbo._scale (
    id bigint NOT NULL PRIMARY KEY,
    sName nvarchar(100) NOT NULL
)
GO
CREATE TABLE dbo.ew1_opcje (
    nazwa nvarchar(100) NOT NULL PRIMARY KEY,
    wartosc nvarchar(4000) NULL
)
GO
CREATE TABLE dbo.ew1_komunikaty (
    klucz nvarchar(100) NOT NULL PRIMARY KEY,
    tekst nvarchar(4000) NULL
)
GO
INSERT INTO dbo.ew1_towary (id, skod, nazwa, jedn, min, max, masa_jednostkowa) VALUES (1, 'MK001', 'Maka pszenna', 'kg', 0.98, 1.02, 1)
GO
INSERT INTO dbo.ew1_towary (id, skod, nazwa, jedn, min, max, masa_jednostkowa) VALUES (2, 'CU002', 'Cukier', 'kg', 0.49, 0.51, 0.5)
GO
INSERT INTO dbo.ew_zlecenia (id, id_towar_bazowy) VALUES (1, 2)
GO
INSERT INTO dbo.ew_zlecenia_pod (id, symbol) VALUES (1, 'ZL/1/2026')
GO
INSERT INTO dbo._scale (id, sName) VALUES (1, 'Waga 1')
GO
