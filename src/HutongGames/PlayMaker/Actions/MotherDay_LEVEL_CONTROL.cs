/*
 * Copies the level's inspector choices into PlayMaker global variables so other state machines can
 * read them. The two CakeMaterial picks become strings in Velverel_motherDay_TortColor and
 * Velverel_motherDay_ZavitkiColor, and IngrAlgoritm goes to Velverel_motherDay_IngrAlgoritm. The
 * globals are looked up by name, so these names must match the globals defined in the project.
 */
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions
{
    public class MotherDay_LEVEL_CONTROL : FsmStateAction
    {
        public CakeMaterial TortMaterial;
        public CakeMaterial ZavitkiMaterial;

        public FsmInt IngrAlgoritm;

        /// <summary>
        /// Readers of the globals see these member names as text, so renaming a member changes the
        /// stored string; POMADKA, for example, is stored as "POMADKA".
        /// </summary>
        public enum CakeMaterial
        {
            VANILLA,
            POMADKA,
            CHOCOLATE
        }

        public override void OnEnter()
        {
            switch (TortMaterial)
            {
                case CakeMaterial.CHOCOLATE:
                    FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value = CakeMaterial.CHOCOLATE.ToString();
                    break;
                case CakeMaterial.POMADKA:
                    FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value = CakeMaterial.POMADKA.ToString();
                    break;
                case CakeMaterial.VANILLA:
                    FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value = CakeMaterial.VANILLA.ToString();
                    break;
                default:
                    break;
            }

            switch (ZavitkiMaterial)
            {
                case CakeMaterial.CHOCOLATE:
                    FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_ZavitkiColor").Value = CakeMaterial.CHOCOLATE.ToString();
                    break;
                case CakeMaterial.POMADKA:
                    FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_ZavitkiColor").Value = CakeMaterial.POMADKA.ToString();
                    break;
                case CakeMaterial.VANILLA:
                    FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_ZavitkiColor").Value = CakeMaterial.VANILLA.ToString();
                    break;
                default:
                    break;
            }

            // Only the current number is copied, so a later change to IngrAlgoritm reaches the
            // global only if this action runs again.
            FsmVariables.GlobalVariables.GetFsmInt("Velverel_motherDay_IngrAlgoritm").Value = IngrAlgoritm.Value;

            Finish();
        }
    }
}
