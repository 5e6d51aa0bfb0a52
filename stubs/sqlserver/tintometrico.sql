-- catalog tintometrico of the SQL Server stand-in: program files to download
CREATE TABLE arquivos (
  codigo INT NOT NULL PRIMARY KEY,
  arquivo IMAGE
);
