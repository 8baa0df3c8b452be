<%@ WebService Language="C#" Class="Alnotor.ZalvaVik.DataService.DataStorage, Alnotor.ZalvaVik.DataService" %>
