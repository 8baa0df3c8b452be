<%@ Application Inherits="Alnotor.ZalvaVik.ManagerService.Global" Language="C#" %>
