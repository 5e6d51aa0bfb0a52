<%@ WebService Language="C#" Class="wsTintometrico.WebServiceFormulas" %>
