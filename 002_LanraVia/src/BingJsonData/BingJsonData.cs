/*
 * Plain property-only classes that mirror a JSON route response so a deserializer can fill them:
 * RootObject holds result sets of resources, and each resource carries route legs, a bounding box,
 * travel totals and a RoutePath with a coordinate line and generalizations. They hold no logic, so
 * property names and their casing are all that tie them to the JSON keys.
 */
using System;
using System.Collections.Generic;

namespace BingJsonData
{
	public class Generalization
	{
		public int[] PathIndices { get; set;}
		public double LatLongTolerance { get; set;}
	}

	public class Line
	{
		public string Type { get; set;}
		/// <summary>
		/// Jagged array: each inner array is one point's numbers, and inner lengths are not checked
		/// here.
		/// </summary>
		public double[][] Coordinates { get; set;}
	}

	public class RoutePath
	{
		public Line Line { get; set;}
		public Generalization[] Generalizations { get; set;}
	}

	public class Resource
	{
		/// <summary>
		/// The double underscore keeps the name identical to a JSON key of the same spelling.
		/// </summary>
		public string __type { get; set;}
		public List<double> bbox { get; set;}
		public string id { get; set;}
		public string distanceUnit { get; set;}
		public string durationUnit { get; set;}
		public List<RouteLeg> routeLegs { get; set;}
		public RoutePath RoutePath { get; set;}
		public double travelDistance { get; set;}
		public int travelDuration { get; set;}
		public int travelDurationTraffic { get; set;}
		public string trafficCongestion { get; set;}
		public string trafficDataUsed { get; set;}
	}

	public class ResourceSet
	{
		public int estimatedTotal { get; set;}
		public List<Resource> resources { get; set;}
	}

	public class RootObject
	{
		public string authenticationResultCode { get; set;}
		public string brandLogoUri { get; set;}
		public string copyright { get; set;}
		public List<ResourceSet> resourceSets { get; set;}
		public int statusCode { get; set;}
		public string statusDescription { get; set;}
		public string traceId { get; set;}
	}
}
