/*
 * Drives two dialog view models that are obtained through the view model factory of a composed
 * container. The first is the card dialog, whose commands choose where the home page goes next and
 * with which method. The second is the study name dialog, which tells a typed new study name apart
 * from one already offered. Each test disposes its container at the end.
 */
using System.Linq;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.GhCard;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Study;
using Xunit;

namespace HomePage.Tests.Main
{
    public class DialogViewModelTests
    {
        [Fact]
        public void TheCardDialogLeadsToTheChosenTargetWithTheCardsMethod()
        {
            using (var container = Composition.Create())
            {
                var card = container.GetExportedValue<IViewModelFactory>().GetOrCreateViewModel<GhCardViewModel>();
                // Card id "2" becomes starting card position 2 and the key under which the method
                // file is stored.
                card.CardId = "2";
                // No target has been chosen yet, so there is no specification, and setup
                // acquisition is not yet available.
                Assert.Null(card.GetInvokeSpecification());
                Assert.False(card.SetupAcquisitionCommand.CanExecute(null));

                card.AdvancedSetupCommand.Execute(null);
                var advanced = card.GetInvokeSpecification();
                Assert.Equal(InvokeSpecification.InvokeTarget.AdvancedSetup, advanced.Target);
                // Advanced setup runs without a method and carries an empty method map.
                Assert.Empty(advanced.Selections.CardMethodInfo);

                card.MethodFile = "Gradient.meth";
                card.NumberOfSamples = 4;
                card.SetupAcquisitionCommand.Execute(null);
                var setup = card.GetInvokeSpecification();
                Assert.Equal(InvokeSpecification.InvokeTarget.SetupAcquisition, setup.Target);
                Assert.Equal(2, setup.Selections.StartingCardPosition);
                Assert.Equal("Gradient.meth", setup.Selections.CardMethodInfo[2]);
                Assert.Equal(4, setup.Selections.NumberOfSamples);
            }
        }

        [Fact]
        public void ATypedStudyNameThatIsNotOfferedIsNew()
        {
            using (var container = Composition.Create())
            {
                var dialog = container.GetExportedValue<IViewModelFactory>().GetOrCreateViewModel<ShowStudyNameViewModel>();
                dialog.StudyList.Add("Alpha");
                bool? result = null;
                dialog.CloseWindowRequested += (s, e) => result = e.DialogResult;

                // The typed name is trimmed before it is compared, so " Alpha " matches the
                // offered Alpha and adds no new study.
                dialog.SelectedItem = " Alpha ";
                dialog.OkCommand.Execute(null);
                Assert.Empty(dialog.NewStudysList);

                dialog.SelectedItem = " Beta ";
                // A name that is not offered is trimmed, kept as the selection and recorded in
                // NewStudysList, and OK closes the dialog with a true result.
                dialog.OkCommand.Execute(null);
                Assert.Equal(new[] { "Beta" }, dialog.NewStudysList.ToArray());
                Assert.Equal("Beta", dialog.SelectedItem);
                Assert.True(result);
                // Asking the factory again gives a view model whose study list is empty, so the
                // added Alpha does not carry over.
                Assert.Empty(container.GetExportedValue<IViewModelFactory>().GetOrCreateViewModel<ShowStudyNameViewModel>().StudyList);
            }
        }
    }
}
