/*
 * Turns the time between paired Start and Stop calls into frames per second, averaged over the
 * newest ten frame times.
 */
using BelviVo;
using System;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public class FpsCounter
    {
        List<double> _intervalls;

        public double Fps { get; private set; }


        DateTime _start;
        public void Start()
        {
            _start = DateTime.Now;
        }

        public void Stop()
        {
            var intervall = (DateTime.Now - _start).TotalMilliseconds;
            _intervalls.Add(intervall);
            // Only the newest ten intervals are kept, so the rate follows recent frames; e.g.
            // intervals of 16 and 17 ms average 16.5 ms, giving 1000 / 16.5 ≈ 60.61 fps.
            while (_intervalls.Count > 10)
            {
                _intervalls.RemoveAt(0);
            }
            double sum = 0;
            foreach (var avg in _intervalls)
            {
                sum += avg;
            }
            var average = sum / _intervalls.Count;

            Fps = 1000.0 / average;

        }

        public override string ToString()
        {
            return Fps.ToString("F2");
        }

        public FpsCounter()
        {
           _intervalls = new List<double>();
        }
    }

}
