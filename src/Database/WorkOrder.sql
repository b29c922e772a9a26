-- Schema and start rows of the program's database (the tables and columns mdbConnect's SQL names).
-- Make the stand-in database beside the program with:  sqlite3 Database/WorkOrder.mdb < Database/WorkOrder.sql
-- Types: INTEGER ids/counters, TEXT texts and 'dd.MM.yyyy HH:mm' dates, DOUBLE money/hours/km, BIT yes/no (reads back True/False).

CREATE TABLE Variables (Variable TEXT PRIMARY KEY, Wert TEXT);
CREATE TABLE TPK (Beschreibung TEXT PRIMARY KEY, Wert INTEGER NOT NULL DEFAULT 0);

CREATE TABLE Kunden (ID INTEGER PRIMARY KEY, Firma TEXT, surname TEXT, street TEXT, plzort TEXT,
  Telefon TEXT, EMail TEXT, Fax TEXT, Kosten_Anfahrt DOUBLE, Kosten_Stundensatz DOUBLE, km DOUBLE);
CREATE TABLE Kunden_Device (ID INTEGER PRIMARY KEY, KundenID INTEGER, DeviceName TEXT, EAN TEXT,
  geloescht BIT NOT NULL DEFAULT 0);
CREATE TABLE Kunden_Order (ID INTEGER PRIMARY KEY, KundenID INTEGER, CreateUserID INTEGER,
  AA_Start TEXT, AA_Ende TEXT, Bemerkung TEXT, Material TEXT, int_Bemerkung TEXT,
  SelUser INTEGER, SelAnfahrt INTEGER, SelPause DOUBLE, zzglh DOUBLE, Payedh DOUBLE,
  GesNetto DOUBLE, GesBrutto DOUBLE, Abgeschlossen BIT NOT NULL DEFAULT 0, MailCopy BIT NOT NULL DEFAULT 0,
  ShowInPreview BIT NOT NULL DEFAULT 0, ExportGeneriert BIT NOT NULL DEFAULT 0, MailSent BIT NOT NULL DEFAULT 0);
CREATE TABLE Kunden_Activity (ID INTEGER PRIMARY KEY, CreateDate TEXT, Mitarbeiter INTEGER, KundenID INTEGER,
  OrderID INTEGER, DeviceID INTEGER, DeviceName TEXT, ActivityID INTEGER, Activity TEXT);
CREATE TABLE Kunde_Images (ID INTEGER PRIMARY KEY, Filename TEXT, KundeID INTEGER, DeviceID INTEGER,
  OrderID INTEGER, Export2Mail BIT NOT NULL DEFAULT 0);
CREATE TABLE kmNachweis (ID INTEGER PRIMARY KEY, KundeID INTEGER, Kunde TEXT, km DOUBLE, OrderID INTEGER,
  UserID INTEGER, Jahr TEXT, Monat TEXT, Tag TEXT, Anfahrt INTEGER);
CREATE TABLE User (ID INTEGER PRIMARY KEY, username TEXT, password TEXT, Vorname TEXT, Nachname TEXT,
  EMail TEXT, KFZKennzeichen TEXT);
CREATE TABLE ZusatzModule (ID INTEGER PRIMARY KEY, ModulName TEXT, Handwerk TEXT, DemoVersion BIT NOT NULL DEFAULT 0,
  DemoEnde TEXT, FreischaltSchluessel TEXT, DownloadPfad TEXT, Beschreibung TEXT, StartPfad TEXT,
  Version TEXT, Cost DOUBLE);
CREATE TABLE E_Mail_Absender (ID INTEGER PRIMARY KEY, SMTP TEXT, Anzeigename TEXT, EMail TEXT, Passwort TEXT,
  Port INTEGER, SSL BIT NOT NULL DEFAULT 0, "E-MailHeader" TEXT, "E-MailFooter" TEXT, "E-MailSubject" TEXT);

INSERT INTO Variables (Variable, Wert) VALUES
  ('AutoLogin', 'true'), ('FirstSoftwareStart', 'true'), ('AA_BildImportActive', 'true'), ('AA_AutoImport', 'true'),
  ('AA_BildQuellFolder', ''), ('DB_BackupFolder', ''), ('E_AA_Zentrale', ''), ('E-MailZentrale_PicSend', 'false'),
  ('E_AA_AutoPicDelete', 'false'), ('E_DB_AutoBackuponClose', 'false'), ('E-MailHeader', ''), ('E-MailFooter', '');

-- Each counter holds the next free ID of its table.
INSERT INTO TPK (Beschreibung, Wert) VALUES
  ('Kunden', 0), ('Kunden_Device', 0), ('Kunden_Order', 0), ('Kunden_Activity', 0), ('Kunde_Images', 0),
  ('km', 0), ('User', 1);

INSERT INTO E_Mail_Absender (ID, SMTP, Anzeigename, EMail, Passwort, Port, SSL, "E-MailHeader", "E-MailFooter", "E-MailSubject")
  VALUES (1, '', '', '', '', 25, 0, '', '', '');

-- The one user AutoLogin finds; no password set.
INSERT INTO User (ID, username, password, Vorname, Nachname, EMail, KFZKennzeichen)
  VALUES (0, 'admin', '', 'Admin', '', '', '');
