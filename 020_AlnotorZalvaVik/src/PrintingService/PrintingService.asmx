<%@ WebService Language="C#" Class="Alnotor.ZalvaVik.PrintingService.PrintingService, Alnotor" %>
