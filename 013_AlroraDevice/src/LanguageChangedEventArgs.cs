using System;

namespace Alrora.Device
{
  /// <summary>
  /// Carries the details of a document language change
  /// </summary>
  public class LanguageChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Defaults to false; a listener that sets it true tells later listeners and the raiser that
    /// the change needs no further handling.
    /// </summary>
    private bool _documentChangeHandled;
    /// <summary>
    /// Left at the enum's default value until set.
    /// </summary>
    private Alrora.Share.Language _newLanguage;

    /// <summary>
    /// Specifies if the document change has already been handled
    /// </summary>
    public bool DocumentChangeHandled
    {
      get
      {
        return _documentChangeHandled;
      }
      set
      {
        _documentChangeHandled = value;
      }
    }
    /// <summary>
    /// Represents the new language
    /// </summary>
    public Alrora.Share.Language NewLanguage
    {
      get
      {
        return _newLanguage;
      }
      set
      {
        _newLanguage = value;
      }
    }
  }
}
