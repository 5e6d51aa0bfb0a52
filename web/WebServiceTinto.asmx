<%@ WebService Language="C#" Class="wsTintometrico.WebServiceTinto" %>
