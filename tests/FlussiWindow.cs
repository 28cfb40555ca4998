using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Beans;
using Elvetia.Selrivo;
using log4net.Appender;
using Npgsql;

namespace Elvetia.Tests
{
    /// <summary>The window of the seeded practitioner, shown as the host shows it, and what its grids hold.</summary>
    internal sealed class FlussiWindow : IDisposable
    {
        public frmFlussi Form { get; }
        public DataGridView Patients => HostFixture.Field<DataGridView>(Form, "patientsGrid");
        public DataGridView Activities => HostFixture.Field<DataGridView>(Form, "observationsGrid");
        public MillewinFlussiDataAccess Data => HostFixture.Field<MillewinFlussiDataAccess>(Form, "dataAccess");
        /// <summary>What the window logged.</summary>
        public MemoryAppender Log { get; } = new MemoryAppender();

        public FlussiWindow()
        {
            // A stored group-practice code spares the window its first-time choice dialog.
            Sql("INSERT INTO utenti_opzioni VALUES (1, 'FLUSSI_MGR_MGI', 'S694') ON CONFLICT DO NOTHING");
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(frmFlussi).Assembly), Log);
            frmFlussi form = null;
            HostFixture.Dialogs("OK", () => form = new frmFlussi(HostFixture.Login()));
            Form = form;
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>Picks the month and presses Ricerca; returns what the dialogs said.</summary>
        public string Ricerca(int year, int month, string answer = "OK")
        {
            HostFixture.Field<DateTimePicker>(Form, "monthPicker").Value = new DateTime(year, month, 15);
            string said = HostFixture.Dialogs(answer, () => HostFixture.Call(Form, "btnConferma_Click", Form, EventArgs.Empty));
            Application.DoEvents();
            return said;
        }

        /// <summary>The first day of the picked month as the references key it.</summary>
        public string Key => new DateTime(2026, 11, 1).ToShortDateString();

        public List<string> Column(DataGridView grid, string name) =>
            grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[name].Value)).ToList();

        public int Row(string nome) => Column(Patients, "Nome").IndexOf(nome);

        /// <summary>Clicks the cell as the grid does: the cell gets selected, then the click handler runs.</summary>
        public string Click(string column, int row, string answer)
        {
            Patients.CurrentCell = Patients[column, row];
            Application.DoEvents();
            return HostFixture.Dialogs(answer, () => HostFixture.Call(Form, "OnCellClick", Patients, new DataGridViewCellEventArgs(Patients.Columns[column].Index, row)));
        }

        /// <summary>Stores the month's references of a patient as a send would have left them.</summary>
        public void SetReferences(string patientId, Action<JsonMonthReference> change)
        {
            var id = IdMwPatient.FromIdStr(patientId);
            JsonReference references = Data.GetReferences(Key, id);
            change(references.Data[Key]);
            Data.SetReferences(id, references);
        }

        public JsonMonthReference References(string patientId) => Data.GetReferences(Key, IdMwPatient.FromIdStr(patientId)).Data[Key];

        public bool Logged(string text) => Log.GetEvents().Any(e => (e.RenderedMessage + e.GetExceptionString()).Contains(text));

        public static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection(Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString()).ConnectionString()))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
            Form.Dispose();
            log4net.LogManager.GetRepository(typeof(frmFlussi).Assembly).ResetConfiguration();
            HostFixture.ResetDatabase();
        }
    }
}
