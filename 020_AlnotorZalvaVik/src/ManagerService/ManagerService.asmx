<%@ WebService Language="C#" Class="Alnotor.ZalvaVik.ManagerService.ManagerService, Alnotor.ZalvaVik.ManagerService" %>
