/*
 * Tags a date-time value as valid, invalid or null; default-initialised instances read as Valid.
 */
namespace NorraVio
{
  internal enum OleDateTimeStatus
  {
    Valid   = 0,
    Invalid = 1,
    Null    = 2,
  }
}
