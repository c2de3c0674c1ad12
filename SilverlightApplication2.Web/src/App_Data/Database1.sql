CREATE TABLE Table1 (
    ID INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(10) NULL CHECK (length(Name) <= 10)
);
INSERT INTO Table1 (ID, Name) VALUES (1, 'One'), (2, 'Two'), (3, 'Three'), (4, 'Four'), (5, 'Five'), (6, 'Six'),
    (7, 'Seven'), (8, 'Eight'), (9, 'Nine'), (10, 'Ten'), (11, 'Eleven'), (12, 'Twelve');
