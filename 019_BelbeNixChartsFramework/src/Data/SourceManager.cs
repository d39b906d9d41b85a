/*
 * Holds the one active IDataSource and switches it. SetSource shuts down the old source, saves the
 * choice in the registry, creates the new source, hands it to the Charts, BullScan and BullAlert
 * preferences, and calls Init only after that. LoadInitialSource replays the saved choice. The
 * Source property reads the registry on every access, so it reports the saved setting.
 */
using System;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;

namespace BelbeNix.ChartsFramework.Data
{
	public sealed class SourceManager
	{
		private SourceManager()
		{
		}

        static public IDataSource DataSource
        {
            get { return _dataSource; }
        }

        static public void LoadInitialSource(AppRoot appRoot)
        {
            SetSource(Source, appRoot);
        }

        static public void SetSource(Source source, AppRoot appRoot)
        {
            // Without MetaStock access the choice falls back to CydeTo and that is saved, so the
            // next start does not retry MetaStock.
            if (source == Source.MetaStock && !appRoot.DemandMetaStock())
            {
                source = Source.CydeTo;
                Registry.SaveSetting("DataSource", Source.CydeTo, typeof(Source));
            }

            // The old source is released before the new one exists, so DataSource is null during
            // the switch.
            if (_dataSource != null)
                _dataSource.ShutDown();
            _dataSource = null;

            appRoot.FormMDI.ClearDataSource();
            Registry.SaveSetting("DataSource", source, typeof(Source));
            _source = source;

            switch (source)
            {
                case Source.CydeTo:
                    _dataSource = new CydeToDataSource();
                    break;

                case Source.MetaStock:
                    _dataSource = new MetaStockDataSource();
                    break;

                default:
                    // Reached after the old source has been shut down and the setting saved,
                    // leaving DataSource null.
                    throw new ApplicationException("Unknown data source");
            }

            BelbeNix.Charts.Preferences.DataSource = _dataSource;
            BelbeNix.BullScan.Preferences.DataSource = _dataSource;

            // A new price cache is made on every switch, so prices cached under the previous
            // source are not reused.
            BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider =  new PriceInfoCache();
            BelbeNix.BullAlert.Preferences.Instance.DataSource = DataSource;
            BelbeNix.BullAlert.Preferences.MaxAlertHistoryItemNumber = Preferences.MaximumAlertHistoryItems;

            // Init runs last, so every preference already points at the new source when its folder
            // check and icon update run.
            _dataSource.Init();
        }

        /// <summary>
        /// Read from the registry on each access; a missing or unreadable setting means CydeTo.
        /// </summary>
        static public Source Source
        {
            get
            {
                try
                {
                    return (Source)Registry.GetSetting("DataSource", Source.CydeTo, typeof(Source));
                }
                catch
                {
                    return Source.CydeTo;
                }
            }
        }

        static IDataSource _dataSource;
        static Source _source;
	}
}
