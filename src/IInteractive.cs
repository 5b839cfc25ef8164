/*
 * Contract for objects a player can act on, receiving that player's controller.
 */
using Controllers.EntityControllers.CharacterControllers;

public interface IInteractive
{
    void Interact(PlayerController playerController);
}
