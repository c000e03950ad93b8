/*
 * Tracks the settlers assigned to a building against a maximum slot count, updating the Food
 * resource by +1 for each added settler and -1 for each removed one. Assigning
 * currentNumberOfSettlers pushes the value to the BuildingEffect, and to the information widget
 * when one exists. SetSettlerAffectedComponent must therefore run before any settler change. Panel
 * buttons add or remove a settler and then refresh the panel. Extra slots and level-up perks
 * enlarge the maximum, and shrinking it trims the current count.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettlerHandler : MonoBehaviour
{
    public int maxNumberOfSettlers;

    private int _currentNumberOfSettlers;
    public int currentNumberOfSettlers
    {
        get
        {
            return _currentNumberOfSettlers;
        }

        set
        {
            _currentNumberOfSettlers = value;
            // Throws if no BuildingEffect has been assigned yet.
            settlerAffectedComponent.SetSettlerCount(_currentNumberOfSettlers);

            if (information != null)
            {
                information.SetCurrentNumberOfSettlers(_currentNumberOfSettlers);
            }
        }
    }
    private int extraSettlerSlots = 0;

    private BuildingEffect settlerAffectedComponent;

    private BuildingInformation information;
    private BuildingPanel panel;

    private void OnDestroy()
    {
        if (information != null)
        {
            Destroy(information.gameObject);
        }
    }

    public void SetSettlerAffectedComponent(BuildingEffect buildingEffect)
    {
        settlerAffectedComponent = buildingEffect;
    }

    public void InstantiateInformation(BuildingInformation buildingInformation)
    {
        information = buildingInformation;
        information.SetSettlerMaxAmount(maxNumberOfSettlers);
        information.SetCurrentNumberOfSettlers(currentNumberOfSettlers);

        // The information widget is shown at any time except night.
        Select(GameController.controller.GetTime() != TimeOfDay.Night);
    }

    public void SetSettlerInformation(BuildingPanel buildingPanel)
    {
        // Listeners are appended, and AddSettler is registered before the refresh delegate, so the
        // refreshed figures already include the change.
        buildingPanel.addSettlerButton.onClick.AddListener(AddSettler);
        buildingPanel.addSettlerButton.onClick.AddListener(
            delegate {
                buildingPanel.SetSettlerInformation(
                GetCurrentNumberOfSettlers(),
                maxNumberOfSettlers,
                AddSettlerIsAvailable(),
                RemoveSettlerIsAvailable());

                settlerAffectedComponent.ShowInformation(buildingPanel);
            });

        buildingPanel.removeSettlerButton.onClick.AddListener(RemoveSettler);
        buildingPanel.removeSettlerButton.onClick.AddListener(
            delegate {
                buildingPanel.SetSettlerInformation(
                GetCurrentNumberOfSettlers(),
                maxNumberOfSettlers,
                AddSettlerIsAvailable(),
                RemoveSettlerIsAvailable());

                settlerAffectedComponent.ShowInformation(buildingPanel);
            });

        buildingPanel.SetSettlerInformation(
            GetCurrentNumberOfSettlers(),
            maxNumberOfSettlers,
            AddSettlerIsAvailable(),
            RemoveSettlerIsAvailable());

        panel = buildingPanel;
    }
    public void Select(bool select)
    {
        if (information != null)
        {
            information.Show(select);
        }
        // Deselecting drops the panel reference, so SetExtraSettlerSlots stops refreshing a panel
        // that is no longer shown.
        if (!select)
        {
            panel = null;
        }
    }

    public int GetCurrentNumberOfSettlers()
    {
        return currentNumberOfSettlers;
    }

    public bool HasEmptySettlerSockets()
    {
        return currentNumberOfSettlers < maxNumberOfSettlers;
    }

    public bool AddSettlerIsAvailable()
    {
        return HasEmptySettlerSockets() && ResourceController.controller.IsFoodAvailable();
    }

    public bool RemoveSettlerIsAvailable()
    {
        // Settlers cannot be removed during the day.
        return currentNumberOfSettlers > 0 && GameController.controller.GetTime() != TimeOfDay.Day;
    }

    public void SetSettlerCount(int count, bool updateFoodResource)
    {
        if (currentNumberOfSettlers != count)
        {
            if (updateFoodResource)
            {
                // The Food resource moves by the difference: going from 2 settlers to 5 updates it
                // by +3.
                int foodDiff = count - currentNumberOfSettlers;
                ResourceController.controller.UpdateResource(Resource.Food, foodDiff);
            }

            currentNumberOfSettlers = count;
        }
    }

    public void AddSettler()
    {
        if (AddSettlerIsAvailable())
        {
            ResourceController.controller.UpdateResource(Resource.Food, 1);
            currentNumberOfSettlers += 1;
        }
    }

    public void RemoveSettler()
    {
        if (RemoveSettlerIsAvailable())
        {
            ResourceController.controller.UpdateResource(Resource.Food, -1);
            currentNumberOfSettlers -= 1;
        }
    }

    public void SetExtraSettlerSlots(int count)
    {
        // Only the change from the previously applied extras is added. For example, moving the
        // extras from 2 to 3 raises the maximum by 1.
        int diff = count - extraSettlerSlots;

        maxNumberOfSettlers += diff;
        extraSettlerSlots += diff;

        // If the maximum drops below the current count, the count is clamped and Food adjusted.
        // With 4 of 4 settlers and extras falling from 2 to 0, the maximum becomes 2 and Food
        // moves by -2.
        if (currentNumberOfSettlers > maxNumberOfSettlers)
        {
            SetSettlerCount(maxNumberOfSettlers, true);
        }

        if (information != null)
        {
            information.SetSettlerMaxAmount(maxNumberOfSettlers);
            information.SetCurrentNumberOfSettlers(currentNumberOfSettlers);
        }

        if (panel != null)
        {
            panel.SetSettlerInformation(
            GetCurrentNumberOfSettlers(),
            maxNumberOfSettlers,
            AddSettlerIsAvailable(),
            RemoveSettlerIsAvailable());
        }
    }

    public int GetExtraSettlerSlots()
    {
        return extraSettlerSlots;
    }

    public void LevelUp(Perk perk)
    {
        // Only the maximum grows here; the current count and its display are left unchanged.
        maxNumberOfSettlers += perk.GetEffectAsInt();

        if (information != null)
        {
            information.SetSettlerMaxAmount(maxNumberOfSettlers);
        }
    }
}
