/*
 * Defines a callback type that returns nothing and receives the Car involved.
 */
namespace Vehicle
{
	public delegate void BoostCarDelegate(Car car);
}
