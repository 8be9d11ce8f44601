-- The demo workspace: workspace 1, user 1, English; the objects of site/Settings/content.xml
-- in the order of their OIDs.
INSERT INTO Am_tbLanguage (LanguageID, WorkspaceID, Name, Identifier, Prefix, IsDefault) VALUES (1, 1, 'English', 1033, 'en', 1);
INSERT INTO users (UserID, username, FirstName, LastName, isadmin) VALUES (1, 'admin', 'Portal', 'Administrator', 1);

INSERT INTO Objects (ObjectValue, Name, ObjectTypeID, WorkspaceID, IsCorporative, IsStandalone, VisualType, Zone, [Order], Title, IsHidden, ParentID, Path) VALUES
	('dash_Home', 'Home', 1, 1, 0, 0, 1, 0, 0, 'Home', 0, 0, ''),
	('dash_Products', 'Products', 1, 1, 0, 0, 1, 0, 0, 'Products', 0, 1, ''),
	('dash_About', 'About', 1, 1, 0, 0, 1, 0, 0, 'About', 0, 0, ''),
	('dash_Private', 'Private', 1, 1, 0, 0, 1, 0, 0, 'Private', 0, 0, ''),
	('__Shared__', 'MasterPage', 1, 1, 0, 0, 1, 0, 0, '', 0, 0, ''),
	('dash_Data', 'Data', 1, 1, 0, 0, 1, 0, 0, 'Data', 0, 0, ''),
	('dash_SessionExpired', 'SessionExpired', 1, 1, 0, 0, 1, 0, 0, 'Not available', 0, 0, ''),
	('wp_Welcome', 'HtmlViewer', 2, 1, 0, 0, 1, 1, 2, 'Welcome', 0, 1, 'HtmlViewer.ascx'),
	('wp_News', 'HtmlViewer', 2, 1, 0, 0, 1, 1, 1, 'News', 0, 1, 'HtmlViewer.ascx'),
	('wp_Links', 'HtmlViewer', 2, 1, 0, 0, 1, 2, 0, 'Links', 0, 1, 'HtmlViewer.ascx'),
	('wp_Hidden', 'HtmlViewer', 2, 1, 0, 0, 1, 2, 1, 'Hidden', 1, 1, 'HtmlViewer.ascx'),
	('wp_Catalog', 'HtmlViewer', 2, 1, 0, 0, 1, 1, 0, 'Catalog', 0, 2, 'HtmlViewer.ascx'),
	('wp_About', 'HtmlViewer', 2, 1, 0, 0, 1, 1, 0, 'About', 0, 3, 'HtmlViewer.ascx'),
	('wp_Secret', 'HtmlViewer', 2, 1, 0, 0, 1, 1, 0, 'Secret', 0, 4, 'HtmlViewer.ascx'),
	('wp_Banner', 'HtmlViewer', 2, 1, 0, 0, 1, 0, 0, 'Banner', 0, 5, 'HtmlViewer.ascx'),
	('wp_Objects', 'ObjectList', 2, 1, 0, 0, 1, 1, 0, 'Objects', 0, 6, 'ObjectList.ascx'),
	('wp_Expired', 'HtmlViewer', 2, 1, 0, 0, 1, 1, 0, 'Not available', 0, 7, 'HtmlViewer.ascx');

INSERT INTO Permissions (WorkspaceID, UserID, ObjectValue, [Create], [Read], [Update], [Delete], [Execute]) VALUES
	(1, 1, 'dash_Private', 0, 0, 0, 0, 0),
	(1, 1, 'wp_Objects', 0, 1, 1, 0, 0);
