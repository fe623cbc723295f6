/*
 * Implements IEnvironment with the machine's current local time, read anew on each access, and
 * Hosted always false.
 */
using System;

namespace Valraria.Model {
  public class Environment : IEnvironment {
    public DateTime Now {
      get => DateTime.Now;
    }

    public bool Hosted {
      get => false;
    }
  }
}
