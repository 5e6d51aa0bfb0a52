<%@ WebService Language="C#" Class="wsTintometrico.WebServiceAtualizacao" %>
