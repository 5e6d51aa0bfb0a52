-- catalogo tintometrico do substituto do SQL Server: programas para download
CREATE TABLE arquivos (
  codigo INT NOT NULL PRIMARY KEY,
  arquivo IMAGE
);
