/*
 * Turns the values into chart points for one series. The four chart-type getters and the generic
 * one all hand over to EvaluatePoints, and the generic one never hooks PropertyChanged.
 * EvaluatePoints shares the series' PointTracker with CollectGarbage through the Gci stamp.
 * Because it is an iterator, nothing runs until the result is enumerated, not even GetTracker.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LiveCharts.Configurations;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Geared
{
    public partial class GearedValues<T>
    {
        /// <summary>
        /// The four chart-type getters are identical, and each passes every flag through unchanged.
        /// </summary>
        private IEnumerable<ChartPoint> LinearGetPoints(ISeriesView series, IPointEvaluator<T> configuration,
            bool isClass, bool isObservable, bool isNotifyPropertyChanged)
        {
            return EvaluatePoints(series, configuration, isClass, isObservable, isNotifyPropertyChanged);
        }

        private IEnumerable<ChartPoint> VerticalGetPoints(ISeriesView series, IPointEvaluator<T> configuration,
            bool isClass, bool isObservable, bool isNotifyPropertyChanged)
        {
            return EvaluatePoints(series, configuration, isClass, isObservable, isNotifyPropertyChanged);
        }

        private IEnumerable<ChartPoint> ScatterGetPoints(ISeriesView series, IPointEvaluator<T> configuration,
            bool isClass, bool isObservable, bool isNotifyPropertyChanged)
        {
            return EvaluatePoints(series, configuration, isClass, isObservable, isNotifyPropertyChanged);
        }

        private IEnumerable<ChartPoint> ColumnGetPoints(ISeriesView series, IPointEvaluator<T> configuration,
            bool isClass, bool isObservable, bool isNotifyPropertyChanged)
        {
            return EvaluatePoints(series, configuration, isClass, isObservable, isNotifyPropertyChanged);
        }

        private IEnumerable<ChartPoint> GetPointsGeneric(ISeriesView series, IPointEvaluator<T> configuration,
            bool isClass, bool isObservable)
        {
            // Passes false for isNotifyPropertyChanged, so items are not hooked to PropertyChanged
            // through this path even when they implement INotifyPropertyChanged.
            return EvaluatePoints(series, configuration, isClass, isObservable, false);
        }

        /// <summary>
        /// Yields one point for every item, in order, stamped with the tracker's Gci so that
        /// CollectGarbage keeps it. The change handlers are removed before they are added, so an
        /// item is hooked once however often it is drawn.
        /// </summary>
        private IEnumerable<ChartPoint> EvaluatePoints(ISeriesView series, IPointEvaluator<T> configuration,
            bool isClass, bool isObservable, bool isNotifyPropertyChanged)
        {
            var tracker = GetTracker(series);
            // j is the item's position in enumeration order and becomes the key handed to
            // CreateOrReferenceChartPoint and Evaluate; for three items the keys are 0, 1 and 2.
            var j = 0;
            foreach (var item in this)
            {
                if (isObservable)
                {
                    // When isObservable is true, every item must implement IObservableChartPoint
                    // or this cast throws InvalidCastException; the same holds for
                    // INotifyPropertyChanged below.
                    var observable = (IObservableChartPoint) item;
                    observable.PointChanged -= OnPointChanged;
                    observable.PointChanged += OnPointChanged;
                }

                if (isNotifyPropertyChanged)
                {
                    var notifier = (INotifyPropertyChanged) item;
                    notifier.PropertyChanged -= PropertyChanged;
                    notifier.PropertyChanged += PropertyChanged;
                }

                var point = CreateOrReferenceChartPoint(isClass, tracker, j, item);
                point.Instance = item;
                configuration.Evaluate(j, item, point);
                point.SeriesView = series;
                // tracker.Gci is read afresh on each step. A caller that stops enumerating early
                // leaves the later points with an older Gci, so CollectGarbage drops them.
                point.Gci = tracker.Gci;
                yield return point;
                j++;
            }
        }
    }
}
