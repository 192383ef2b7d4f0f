using System;
using System.Threading;
using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.EngineManager;
using Pelmevel.Base;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    /// <summary>
    /// Starts the engines as the program does (update, then jobClamd) and stops clamd at the end.
    /// </summary>
    public class ClamdFixture : IDisposable
    {
        public ClamdFixture()
        {
            new Module();
            new Hub.UpdateAll().StartAndWait();
            new jobClamd().Start();
            for (int i = 0; i < 600 && !ClamdManager.isActive(); i++) Thread.Sleep(100);
        }

        public void Dispose()
        {
            new EnginesManager().Stop(new MAC("test"));
        }
    }

    [CollectionDefinition("clamd")]
    public class ClamdCollection : ICollectionFixture<ClamdFixture> { }
}
