// The class Unity would generate from the PlayerInputActions input actions asset.
using System;
using UnityEngine.InputSystem;

namespace Core.Systems.InputSystem
{
    public partial class PlayerInputActions : IDisposable
    {
        /// <summary>
        /// Created in the constructor; every map and action below lives in it.
        /// </summary>
        public InputActionAsset asset { get; }

        public PlayerInputActions()
        {
            // The three maps are built in code, and each action gets its default binding path as
            // it is added.
            asset = new InputActionAsset();

            // Special
            m_Special = asset.AddActionMap("Special");
            // Esc has a map of its own, so Special.Enable() can turn it on apart from Gameplay and
            // Menu.
            m_Special_Esc = m_Special.AddAction("Esc", InputActionType.Button, "<Keyboard>/escape");

            // Gameplay
            m_Gameplay = asset.AddActionMap("Gameplay");
            m_Gameplay_Move = m_Gameplay.AddAction("Move", InputActionType.Value);
            // The four keys feed one Vector2: W and S drive y, A and D drive x.
            m_Gameplay_Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            // GameLook and SystemLook both read the mouse delta, so whichever of their maps is
            // enabled decides which action reports movement.
            m_Gameplay_GameLook = m_Gameplay.AddAction("GameLook", InputActionType.Value, "<Mouse>/delta");
            m_Gameplay_Jump = m_Gameplay.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
            m_Gameplay_Sprint = m_Gameplay.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");

            // Menu
            m_Menu = asset.AddActionMap("Menu");
            m_Menu_SystemLook = m_Menu.AddAction("SystemLook", InputActionType.Value, "<Mouse>/delta");
            m_Menu_LMB = m_Menu.AddAction("LMB", InputActionType.Button, "<Mouse>/leftButton");
        }

        /// <summary>
        /// Destroys the asset, so the actions are not to be used afterwards.
        /// </summary>
        public void Dispose()
        {
            asset.Destroy();
        }

        /// <summary>
        /// Enables all three maps together; each wrapper struct's Enable turns on only its own map.
        /// </summary>
        public void Enable()
        {
            asset.Enable();
        }

        public void Disable()
        {
            asset.Disable();
        }

        // Special
        private readonly InputActionMap m_Special;
        private readonly InputAction m_Special_Esc;

        /// <summary>
        /// The wrapper structs hold only a reference back, so every access to Special, Gameplay or
        /// Menu makes a new struct over the same actions.
        /// </summary>
        public struct SpecialActions
        {
            private readonly PlayerInputActions m_Wrapper;
            public SpecialActions(PlayerInputActions wrapper) { m_Wrapper = wrapper; }
            public InputAction Esc => m_Wrapper.m_Special_Esc;
            public InputActionMap Get() { return m_Wrapper.m_Special; }
            public void Enable() { Get().Enable(); }
        }

        public SpecialActions Special => new SpecialActions(this);

        // Gameplay
        private readonly InputActionMap m_Gameplay;
        private readonly InputAction m_Gameplay_Move;
        private readonly InputAction m_Gameplay_GameLook;
        private readonly InputAction m_Gameplay_Jump;
        private readonly InputAction m_Gameplay_Sprint;

        public struct GameplayActions
        {
            private readonly PlayerInputActions m_Wrapper;
            public GameplayActions(PlayerInputActions wrapper) { m_Wrapper = wrapper; }
            public InputAction Move => m_Wrapper.m_Gameplay_Move;
            public InputAction GameLook => m_Wrapper.m_Gameplay_GameLook;
            public InputAction Jump => m_Wrapper.m_Gameplay_Jump;
            public InputAction Sprint => m_Wrapper.m_Gameplay_Sprint;
            public InputActionMap Get() { return m_Wrapper.m_Gameplay; }
            public void Enable() { Get().Enable(); }
        }

        public GameplayActions Gameplay => new GameplayActions(this);

        // Menu
        private readonly InputActionMap m_Menu;
        private readonly InputAction m_Menu_SystemLook;
        private readonly InputAction m_Menu_LMB;

        public struct MenuActions
        {
            private readonly PlayerInputActions m_Wrapper;
            public MenuActions(PlayerInputActions wrapper) { m_Wrapper = wrapper; }
            public InputAction SystemLook => m_Wrapper.m_Menu_SystemLook;
            public InputAction LMB => m_Wrapper.m_Menu_LMB;
            public InputActionMap Get() { return m_Wrapper.m_Menu; }
            public void Enable() { Get().Enable(); }
        }

        public MenuActions Menu => new MenuActions(this);
    }
}
