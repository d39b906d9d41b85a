using System;
using System.Collections;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.MarketInterval
{
	public abstract class MarketIntervalRequest : Request
	{
		/// <summary>
		/// Seconds in one day; Period values are compared against this to detect daily bars.
		/// </summary>
		protected const int DailyPeriod = (int)Period.Day1;

		private DateTime _minDate = DateTime.MinValue;
		private DateTime _maxDate = DateTime.MaxValue;
		private int _maxRecords = Int32.MaxValue;
		private bool _adjustData = true;
		private bool _chainSymbols = true;
		/// <summary>
		/// Defaults describe an open-ended daily request: full date range, unlimited records,
		/// adjusted and chained data.
		/// </summary>
		private Period _period = (Period)DailyPeriod;		

		private bool _liveSnapshot = false;
		private bool _historicalSnapshot = true;

		private bool _snapshotOnly = false;

		private IList _securities = null;
		private bool _getSecData = false;
		private bool _rollingPeriod = false;

		protected MarketIntervalRequest()
		{
		}

		/// <summary>
		/// Дата начала запроса
		/// </summary>
		public DateTime MinDate
		{
			get {return _minDate;}
			// Every setter below calls CheckNotStarted, so parameters can only change before the
			// request starts.
			set {CheckNotStarted("MinDate"); _minDate = value;}
		}
		/// <summary>
		/// Дата окончания запроса
		/// </summary>
		public DateTime MaxDate
		{
			get {return _maxDate;}
			set {CheckNotStarted("MaxDate"); _maxDate = value;}
		}
		/// <summary>
		/// Важный пункт. Параметр используется при загрузки данных по рынку.
		/// Если этот параметр истина, то данные с сервера будут заходить до тех пор, пока
		/// не кончится сессия.
		/// Если этот параметр ложь, то данные с сервера будут только историческими.
		/// Эти характеристики не отменяют режима подписки MaxDate = DateTime.Max.
		/// </summary>
		public bool LiveSnapshot
		{
			get {return _liveSnapshot;}
			set {CheckNotStarted("LiveSnapshot"); _liveSnapshot = value;}
		}
		/// <summary>
		/// Важный пункт. Параметр используется при загрузки данных по рынку.
		/// Если этот параметр истина, то поступят данные для всех дней от MinDate до MaxDate.
		/// Если этот параметр ложь, то данные с сервера будут только для текущего дня.
		/// Эти характеристики не отменяют режима подписки MaxDate = DateTime.Max.
		/// </summary>
		public bool HistoricalSnapshot
		{
			get {return _historicalSnapshot;}
			set {CheckNotStarted("HistoricalSnapshot"); _historicalSnapshot = value;}
		}
		/// <summary>
		/// Максимальное количество записей, которое надо загрузить для одной интсрумента.
		/// </summary>
		public int MaxRecords
		{
			get {return _maxRecords;}
			set {CheckNotStarted("MaxRecords"); _maxRecords = value;}
		}
		/// <summary>
		/// Признак того, что данные должны быть скорректированы на сплиты и т.д.
		/// </summary>
		public bool AdjustData
		{
			get {return _adjustData;}
			set {CheckNotStarted("AdjustData"); _adjustData = value;}
		}
		/// <summary>
		/// Признак того, что контрактам нужно "склеить".
		/// Соответственно, если подписка, то к старым данным приделываем новые, начиная с последних старых.
		/// </summary>
		public bool ChainSymbols
		{
			get {return _chainSymbols;}
			set {CheckNotStarted("ChainSymbols"); _chainSymbols = value;}
		}
		/// <summary>
		/// Индикатор тайма фрейма
		/// </summary>
		public Period Period
		{
			get {return _period;}
			set {CheckNotStarted("Period"); _period = value;}
		}
		/// <summary>
		/// Список выбранных для запроса инструментов
		/// </summary>
		public IList Securities
		{
			get {return _securities;}
			set {CheckNotStarted("Securities"); _securities = value;}
		}
		public bool GetSecurityData
		{
			get {return _getSecData;}
			set {CheckNotStarted("GetSecurityData"); _getSecData = value;}
		}

		public bool RollingPeriod
		{
			get {return _rollingPeriod;}
			set {CheckNotStarted("RollingPeriod"); _rollingPeriod = value;}
		}

		/// <summary>
		/// TRUE Если только снимок данных должен быть
		/// </summary>
		public bool SnapshotOnly
		{
			// Unlike the other parameters, this one can still be changed after the request has
			// started.
			get {return _snapshotOnly;}
			set {_snapshotOnly = value;}
		}

		/// <summary>
		/// The factory always returns the BullStore implementation, whatever the date range.
		/// </summary>
		public static MarketIntervalRequest CreateRequest(DateTime minDate, DateTime maxDate)
		{
			return new BullStoreMarketIntervalRequest() {MinDate = minDate, MaxDate = maxDate};
		}

		protected virtual void OnNewIntervalData(NewMarketIntervalDataEventArgs e)
		{
			RaiseEvent(this.NewMarketIntervalData, e);
		}

        public abstract int EstimateResultSize();

		public event NewMarketIntervalDataEventHandler NewMarketIntervalData;
	}
}
