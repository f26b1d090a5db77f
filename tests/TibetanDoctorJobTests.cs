using System.Collections.Generic;
using System.Collections.ObjectModel;
using JalriNix.BrameDex.Common;
using JalriNix.BrameDex.ViewModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Tibetan-doctor screens as far as they run without WPF: choosing a reservation slot
    /// (BrameDexReserveConsultVM) and choosing the prescriptions of an order (PrescriptionOrderVM).
    /// The BrameDex service itself logs through the WPF App and cannot run under Mono.
    /// </summary>
    public class TibetanDoctorJobTests
    {
        // BrameDexReserveConsultWindow: one slot at a time, only where the doctor is on duty (1 = free, 2 = chosen).
        [Fact]
        public void OneReservationSlotIsChosenAndOnlyWhereTheDoctorIsOnDuty()
        {
            var monday = new ScheduleViewItem1 { AMChecked = 1, PMChecked = 0, AmDutyInfo = new DoctorDutyInfo() };
            var tuesday = new ScheduleViewItem1 { AMChecked = 0, PMChecked = 1, PmDutyInfo = new DoctorDutyInfo() };
            var vm = new BrameDexReserveConsultVM { Data = new ObservableCollection<ScheduleViewItem1> { monday, tuesday } };

            vm.AMCheckedCommand.Execute(monday);
            Assert.Equal(2, monday.AMChecked);
            Assert.Same(monday, vm.item1);
            Assert.Same(monday.AmDutyInfo, vm.data);

            vm.PMCheckedCommand.Execute(monday);       // no afternoon duty on Monday: nothing changes
            Assert.Same(monday, vm.item1);

            vm.PMCheckedCommand.Execute(tuesday);
            Assert.Equal(1, monday.AMChecked);         // free again
            Assert.Equal(2, tuesday.PMChecked);
            Assert.Same(tuesday.PmDutyInfo, vm.data);
        }

        // PrescriptionOrderPage: ticking prescriptions sums their drugs and sale types into the order; unticking takes them off.
        [Fact]
        public void TickedPrescriptionsMakeTheOrderAndUntickingTakesOneOff()
        {
            var first = new Prescription { vSaleType = 1, DrugList = new List<BrameDexDrug> { Drug("A", 10), Drug("B", 5) } };
            var second = new Prescription { vSaleType = 2, DrugList = new List<BrameDexDrug> { Drug("C", 3) } };
            var vm = new PrescriptionOrderVM();

            vm.CheckedCommand.Execute(first);
            vm.CheckedCommand.Execute(second);
            Assert.Equal("A,B,C", vm.order.drugName);
            Assert.Equal(3, vm.order.drugCount);
            Assert.Equal(18, vm.TotalMoney);
            Assert.Equal("1#2", vm.order.payDrugType);

            vm.UnCheckedCommand.Execute(second);
            Assert.Equal("A,B", vm.order.drugName);
            Assert.Equal(2, vm.order.drugCount);
            Assert.Equal(15, vm.TotalMoney);
            Assert.Equal("1", vm.order.payDrugType);
        }

        private static BrameDexDrug Drug(string name, double price) => new BrameDexDrug { DrugName = name, UnitPrice = price };
    }
}
