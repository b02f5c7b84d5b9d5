/*
 * Tags a currency value as valid, invalid or null; zero, the default, means Valid.
 */
namespace NorraVio
{
  internal enum OleCurrencyStatus
  {
    Valid   = 0,
    Invalid = 1,
    Null    = 2,
  }
}
