using System;
using System.Collections.Generic;

namespace OblaDor.Maui.Application.Performance
{
    /// <summary>
    /// UI performansını ölçmek için hizmet arayüzü.
    /// </summary>
    public interface IUiPerformanceTracker
    {
        /// <summary>
        /// Sayfa render süresini ölçer.
        /// </summary>
        /// <param name="pageName">Sayfa adı.</param>
        /// <param name="firstShow">İlk gösterim mi.</param>
        /// <returns>IDisposable scope.</returns>
        IDisposable StartPageRender(string pageName, bool firstShow);

        /// <summary>
        /// Component render mark kaydı.
        /// </summary>
        /// <param name="componentType">Component tipi.</param>
        /// <param name="markName">Mark adı.</param>
        /// <param name="elapsedMs">Geçen süre.</param>
        void LogComponentRender(string componentType, string markName, double elapsedMs);

        /// <summary>
        /// Component render ölçer ve mark'lar.
        /// </summary>
        /// <param name="componentType">Component tipi.</param>
        /// <param name="mark">Mark.</param>
        /// <param name="elapsed">Süre.</param>
        /// <param name="tags">Tag'ler.</param>
        void TrackComponentRender(string componentType, string mark, TimeSpan elapsed, IDictionary<string, object>? tags);

        /// <summary>
        /// Yaygın bir ölçüm başlatır.
        /// </summary>
        /// <param name="category">Kategori.</param>
        /// <param name="name">Ad.</param>
        /// <param name="tags">Tag'ler.</param>
        /// <returns>IDisposable scope.</returns>
        IDisposable Begin(string category, string name, IDictionary<string, object>? tags = null);

        /// <summary>
        /// Adım bazlı ölçüm ekler.
        /// </summary>
        /// <param name="category">Kategori.</param>
        /// <param name="name">Ad.</param>
        /// <param name="phase">Faz.</param>
        /// <param name="elapsed">Süre.</param>
        /// <param name="tags">Tag'ler.</param>
        void TrackPhase(string category, string name, string phase, TimeSpan elapsed, IDictionary<string, object>? tags = null);
    }
}
