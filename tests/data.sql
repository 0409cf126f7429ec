INSERT INTO Departments VALUES (1, 'Computer Science'), (2, 'Electronics');
INSERT INTO Periodicities VALUES (1, 'Monthly'), (2, 'Weekly');
INSERT INTO EntryTypes VALUES ('JN', 'Journal', 'J'), ('MG', 'Magazine', 'J'), ('BK', 'Book', 'B');
INSERT INTO Journals VALUES (1, 'IEEE Computer', 1, 'JN', 1), (2, 'Electronics For You', 2, 'MG', 1), (3, 'Nature', 1, 'JN', 2);
INSERT INTO Subscriptions VALUES (1, 1, '2023-01', '2023-12', 1200, 'G', 'I'), (2, 1, '2024-01', '2024-12', 1500, 'T', 'F'),
  (3, 2, '2024-01', '2024-12', 600, 'G', 'I');
INSERT INTO JournalIssues VALUES (1, '2023-01-05', 'V12', 'S1', 'AC', 1, 100, 'Ravi', '2023-01-09'),
  (1, '2023-02-05', 'V12', 'S2', 'FP', 2, 100, 'Ravi', '2023-02-09'), (1, '2023-03-05', 'V12', 'S3', 'VC', 1, 100, 'Ravi', '2023-03-09'),
  (1, '2023-04-05', 'V12', 'S4', 'CD', 1, 100, 'Ravi', '2023-04-09');
INSERT INTO Books VALUES (1, 'Algorithms', 1, 2020), (2, 'Algorithms', 1, 2020), (3, 'Circuits', 2, 2020), (4, 'Compilers', 1, 2022);
INSERT INTO Courses VALUES (1, 'B.Tech'), (2, 'MCA');
INSERT INTO Branches VALUES (1, 1, 'CSE'), (2, 1, 'ECE'), (3, 2, 'MCA');
INSERT INTO Employees VALUES (1, 'Rao', 1, 'P', 'T'), (2, 'Devi', 1, 'R', 'T'), (3, 'Clerk', 1, 'P', 'N'), (4, 'Kumar', 2, 'P', 'T');
INSERT INTO Students VALUES (1, '24CS01', 'Anil', 1, 1, 2024), (2, '24CS02', 'Bina', 1, 1, 2024), (3, '24CS03', 'Chitra', 1, 1, 2024);
INSERT INTO Projects VALUES (1, 'Library Portal', 1, 1, 7, 1, 2024, '.pdf', 0, 'P', 'A100');
INSERT INTO ProjectStudents VALUES (1, 1);
