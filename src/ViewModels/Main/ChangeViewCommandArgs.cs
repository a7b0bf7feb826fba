/*
 * Holds a view name and an optional callback that takes an object; the callback stays null when
 * not supplied.
 */
using System;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Main
{
   internal class ChangeViewCommandArgs
   {
      public string ViewName { get; }
      public Action<object> ViewActivatedAction { get; }

      public ChangeViewCommandArgs(string viewName, Action<object> action = null)
      {
         ViewName = viewName;
         ViewActivatedAction = action;
      }
   }
}
