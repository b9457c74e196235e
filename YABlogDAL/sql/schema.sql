-- The blog's database: its tables, the rows the site starts with, and the stored procedures
-- that the DAL calls. Run it on an empty database; each batch ends with GO.
CREATE TABLE Categories
(
    id INT IDENTITY(1,1) PRIMARY KEY,
    Category NVARCHAR(100) NOT NULL
)
GO
CREATE TABLE Entries
(
    id INT IDENTITY(1,1) PRIMARY KEY,
    Cat_id INT NOT NULL REFERENCES Categories(id),
    Subject NVARCHAR(200) NOT NULL,
    Body NVARCHAR(MAX) NOT NULL,
    Date DATETIME NOT NULL
)
GO
CREATE TABLE Comments
(
    id INT IDENTITY(1,1) PRIMARY KEY,
    Entry_id INT NOT NULL REFERENCES Entries(id),
    Name NVARCHAR(100) NOT NULL,
    Comment NVARCHAR(MAX) NOT NULL,
    Date DATETIME NOT NULL
)
GO
CREATE TABLE MetaData
(
    SiteName NVARCHAR(100) NOT NULL,
    Subtitle NVARCHAR(200) NOT NULL
)
GO
CREATE TABLE Users
(
    Name NVARCHAR(50) PRIMARY KEY,
    Password NVARCHAR(50) NOT NULL
)
GO
INSERT INTO MetaData (SiteName, Subtitle) VALUES ('YABlog', 'Yet another blog')
GO
INSERT INTO Users (Name, Password) VALUES ('admin', 'admin')
GO
CREATE PROCEDURE GetCategories AS
    SELECT id, Category FROM Categories ORDER BY id
GO
CREATE PROCEDURE GetCategoryIdByName @cat NVARCHAR(100) AS
    SELECT id FROM Categories WHERE Category = @cat ORDER BY id
GO
CREATE PROCEDURE GetCategoryNameById @id INT AS
    SELECT Category FROM Categories WHERE id = @id
GO
CREATE PROCEDURE UpdateCategory @id INT, @newName NVARCHAR(100) AS
    UPDATE Categories SET Category = @newName WHERE id = @id
GO
CREATE PROCEDURE AddCategory @name NVARCHAR(100) AS
    INSERT INTO Categories (Category) VALUES (@name)
GO
CREATE PROCEDURE GetEntries AS
    SELECT id, Cat_id, Subject, Body, Date FROM Entries ORDER BY Date DESC
GO
CREATE PROCEDURE GetEntriesByCategoryId @id INT AS
    SELECT id, Cat_id, Subject, Body, Date FROM Entries WHERE Cat_id = @id ORDER BY Date DESC
GO
CREATE PROCEDURE GetEntryDetails @id INT AS
    SELECT id, Cat_id, Subject, Body, Date FROM Entries WHERE id = @id
GO
CREATE PROCEDURE AddEntry @catid INT, @sub NVARCHAR(200), @body NVARCHAR(MAX), @date DATETIME AS
    INSERT INTO Entries (Cat_id, Subject, Body, Date) VALUES (@catid, @sub, @body, @date)
GO
CREATE PROCEDURE UpdateEntry @id INT, @catid INT, @sub NVARCHAR(200), @body NVARCHAR(MAX), @date DATETIME AS
    UPDATE Entries SET Cat_id = @catid, Subject = @sub, Body = @body, Date = @date WHERE id = @id
GO
CREATE PROCEDURE GetCommentByEntry @id INT AS
    SELECT id, Entry_id, Name, Comment, Date FROM Comments WHERE Entry_id = @id ORDER BY Date
GO
CREATE PROCEDURE AddComment @bid INT, @name NVARCHAR(100), @comment NVARCHAR(MAX), @date DATETIME AS
    INSERT INTO Comments (Entry_id, Name, Comment, Date) VALUES (@bid, @name, @comment, @date)
GO
CREATE PROCEDURE GetMetaData AS
    SELECT SiteName, Subtitle FROM MetaData
GO
CREATE PROCEDURE UpdateMetaData @sitename NVARCHAR(100), @subtitle NVARCHAR(200) AS
    UPDATE MetaData SET SiteName = @sitename, Subtitle = @subtitle
GO
CREATE PROCEDURE GetUserDetails @name NVARCHAR(50) AS
    SELECT Name, Password FROM Users WHERE Name = @name
GO
CREATE PROCEDURE UpdateUserDetails @name NVARCHAR(50), @password NVARCHAR(50) AS
    UPDATE Users SET Password = @password WHERE Name = @name
GO
