/*
 * Collects numbered double samples under topic names in nested dictionaries and reports the mean,
 * minimum and maximum of each topic. Add creates a topic's inner dictionary when that topic is
 * first used. A position already present in that topic makes Dictionary.Add throw
 * ArgumentException. Unknown topics give fixed results instead: -999 for the mean, double.MaxValue
 * for the minimum and double.MinValue for the maximum.
 */
using System.Collections.Generic;

namespace Dalnerel
{
    #region Monitoring
    public class Monitoring
    {
        Dictionary<string, Dictionary<int, double>> topDictionary = new Dictionary<string, Dictionary<int, double>>();

        public Monitoring()
        {
            topDictionary = new Dictionary<string, Dictionary<int, double>>();
        }

        public void Add(string topic, int position, double value)
        {
            Dictionary<int, double> dict = new Dictionary<int, double>();

            // TryGetValue replaces dict with the stored inner dictionary, so the value goes
            // straight into that topic's entry and the empty dictionary created above is dropped.
            if (topDictionary.TryGetValue(topic, out dict))
                dict.Add(position, value);
            else
            {
                dict = new Dictionary<int, double>();
                dict.Add(position, value);
                topDictionary.Add(topic, dict);
            }
        }

        private bool TopicExists(string topic)
        {
            return topDictionary.ContainsKey(topic);
        }

        /// <summary>
        /// A topic always holds at least one value, so count is never zero. For example, values 2,
        /// 4 and 9 give 15 / 3 = 5.
        /// </summary>
        public double GetMeanValue(string topic)
        {
            Dictionary<int, double> dictionary = new Dictionary<int, double>();

            if (topDictionary.TryGetValue(topic, out dictionary))
            {
                double mean = 0;
                int count = 0;

                foreach (var entry in dictionary)
                {
                    mean += entry.Value;
                    count++;
                }
                return mean / count;
            }
            return -999;
        }

        public double GetMinValue(string topic)
        {
            Dictionary<int, double> dictionary = new Dictionary<int, double>();
            // Any finite value replaces this start value. With an unknown topic it is returned
            // unchanged.
            double            min_value = double.MaxValue;

            if (topDictionary.TryGetValue(topic, out dictionary))
            {
                foreach (var entry in dictionary)
                {
                    if (entry.Value < min_value) min_value = entry.Value;
                }
                return min_value;
            }
            return min_value;
        }

        public double GetMaxValue(string topic)
        {
            Dictionary<int, double> dictionary = new Dictionary<int, double>();
            // Any finite value replaces this start value. With an unknown topic it is returned
            // unchanged.
            double          max_value = double.MinValue;

            if (topDictionary.TryGetValue(topic, out dictionary))
            {
                foreach (var entry in dictionary)
                {
                    if (entry.Value > max_value) max_value = entry.Value;
                }
                return max_value;
            }
            return max_value;
        }
    }
    #endregion
}
