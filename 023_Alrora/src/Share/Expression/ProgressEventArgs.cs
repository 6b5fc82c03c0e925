/*
 * Carries a progress percentage and a Cancel flag that handlers set.
 */
namespace Alrora.Share.Expression {
  using System;

  public class ProgressEventArgs : EventArgs {

    public int Percentage { get; set; }

    public bool Cancel { get; set; }
    
  }
}
