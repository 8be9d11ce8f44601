-- Workspace database of the portal kernel (SQL Server; the stand-in in stubs/ runs it on SQLite).

-- The dashboards and web parts that the portal adds and deletes; ObjectID is an item's OID.
CREATE TABLE Objects (
	ObjectID int IDENTITY(1,1) PRIMARY KEY,
	ObjectValue nvarchar(200) NOT NULL,
	Name nvarchar(200),
	Description nvarchar(200),
	ObjectTypeID int,
	WorkspaceID int NOT NULL,
	IsCorporative bit,
	IsStandalone bit,
	VisualType int,
	Zone int,
	[Order] int,
	Title nvarchar(200),
	URL nvarchar(200),
	StyleSheet nvarchar(200),
	IsHidden bit,
	ParentID int,
	Path nvarchar(200)
)
GO

-- The languages of each workspace; Identifier is the language's LCID.
CREATE TABLE Am_tbLanguage (
	LanguageID int PRIMARY KEY,
	WorkspaceID int NOT NULL,
	Name nvarchar(100) NOT NULL,
	Identifier int NOT NULL,
	Prefix nvarchar(10),
	IsDefault bit NOT NULL
)
GO

-- The rights of a user on an item (dashboard or web part ID); an item without a row may be read.
CREATE TABLE Permissions (
	WorkspaceID int NOT NULL,
	UserID int NOT NULL,
	ObjectValue nvarchar(200) NOT NULL,
	[Create] bit NOT NULL,
	[Read] bit NOT NULL,
	[Update] bit NOT NULL,
	[Delete] bit NOT NULL,
	[Execute] bit NOT NULL
)
GO

CREATE TABLE users (
	UserID int PRIMARY KEY,
	username nvarchar(100) NOT NULL,
	FirstName nvarchar(100),
	LastName nvarchar(100),
	isadmin bit NOT NULL
)
GO

CREATE PROCEDURE sp_AddAnObject
	@oObjectValue nvarchar(200), @oName nvarchar(200), @oDescription nvarchar(200) = NULL,
	@oObjectTypeID int, @oWorkspaceID int, @oIsCorporative bit, @oIsStandalone bit,
	@oVisualType int, @oZone int, @oOrder int, @oTitle nvarchar(200) = NULL,
	@oURL nvarchar(200) = NULL, @oStyleSheet nvarchar(200) = NULL, @oIsHidden bit,
	@oParentID int, @oPath nvarchar(200) = NULL
AS
	INSERT INTO Objects (ObjectValue, Name, Description, ObjectTypeID, WorkspaceID, IsCorporative,
		IsStandalone, VisualType, Zone, [Order], Title, URL, StyleSheet, IsHidden, ParentID, Path)
	VALUES (@oObjectValue, @oName, @oDescription, @oObjectTypeID, @oWorkspaceID, @oIsCorporative,
		@oIsStandalone, @oVisualType, @oZone, @oOrder, @oTitle, @oURL, @oStyleSheet, @oIsHidden,
		@oParentID, @oPath);
	SELECT SCOPE_IDENTITY()
GO

CREATE PROCEDURE sp_DeleteAnObject @oWorkspaceID int, @oObjectValue nvarchar(200)
AS
	DELETE FROM Objects WHERE WorkspaceID = @oWorkspaceID AND ObjectValue = @oObjectValue
GO
