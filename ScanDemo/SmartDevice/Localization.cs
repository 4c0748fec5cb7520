using System;
using System.Reflection;
using System.Resources;

namespace MiveRix.SmartDevice
{
  #region class Localization
  /// <summary>
  /// Reads the program's texts from its embedded resource file. A key that the file does not
  /// hold gives null; the computed keys (SymbologyCode_*) are not all present.
  /// </summary>
  internal class Localization : IDisposable
  {
    private ResourceManager m_ResourceManager;

    #region SetResourceFile
    internal void SetResourceFile(string sBaseName, Assembly oAssembly)
    {
      m_ResourceManager = new ResourceManager(sBaseName, oAssembly);
    }
    #endregion SetResourceFile

    #region GetResourceFileString
    internal string GetResourceFileString(string sKey)
    {
      if (m_ResourceManager == null)
        return null;
      try
      {
        return m_ResourceManager.GetString(sKey);
      }
      catch (MissingManifestResourceException)
      {
        return null;
      }
    }
    #endregion GetResourceFileString

    #region Dispose
    public void Dispose()
    {
      if (m_ResourceManager != null)
        m_ResourceManager.ReleaseAllResources();
    }
    #endregion Dispose
  }
  #endregion class Localization
}
