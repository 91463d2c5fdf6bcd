/*
 * Exception whose message Auto shows to the user in red.
 */
using System;

namespace AutoUpDate {
  public class MyException : Exception {
    public string Message = null;
    public MyException(string msg) : base(msg) {
      Message = msg;
    }
  }
}
