/*
 * Reads the device position through the Geolocator plugin, waiting up to ten seconds.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Threading.Tasks;

namespace VelvoTec.Models
{
	public class PositionModel
	{
		public async Task<Position> GetPositionAsync()
		{
			var locator = CrossGeolocator.Current;
			try
			{
				var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));
				// A null result and any exception both give latitude 0 and longitude 0, so callers
				// must read 0,0 as no fix.
				return (position is null) ? new Position { Latitude = 0, Longitude = 0 } : position;
			}
			catch (Exception) { 
				return new Position { Latitude = 0, Longitude = 0};
			}

		}
	}
}
