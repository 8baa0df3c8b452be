/*
 * Declares two event delegate types, one without arguments and one taking an index, plus a
 * message-kind enum in which None is -1.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Alnotor.Licensing.LM.ExListBox
{
    // Delegate к событию 
    public delegate void AddedEventHandler();
    public delegate void InsertEventHandler(int index);

    public enum ParseMessageType { None = -1, Info, Warning, Error, Question }
   
}
