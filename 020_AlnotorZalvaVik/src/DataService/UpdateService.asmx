<%@ WebService Language="C#" Class="Alnotor.ZalvaVik.DataService.UpdateService, Alnotor.ZalvaVik.DataService" %>
