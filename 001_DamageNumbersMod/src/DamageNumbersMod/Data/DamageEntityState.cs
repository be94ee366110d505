/*
 * Pairs an alive flag with a health value for one entity.
 */
namespace DamageNumbersMod.Data
    { 
    public struct DamageEntityState
    { 
        public bool WasAlive; 
        public int OriginalHealth;
    }
}
