<%@ Application Inherits="Alnotor.ZalvaVik.DataService.Global" Language="C#" %>
